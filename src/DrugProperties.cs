/*
 * Holds one drug's dosing data, namely its dose range, maximum, units, route and display text.
 * Plain getters expose these values, and the drug's color is looked up from its DrugType in
 * DrugTypeColor.
 */
using Microsoft.Maui.Graphics;
using System;

namespace AnesthesiaCrossPlatform
{
    public class DrugProperties
    {
        public DrugType Type { get; set; }
        public double LowDose { get; set; }
        public double HighDose { get; set; }
        public bool IsMax { get; set; }
        public double MaxDose { get; set; }
        public string Units { get; set; }
        public string Route { get; set; }
        public int Id { get; set; }
        public string DisplayName { get; set; }
        public string AdditionalInfo { get; set; }
        public bool NotPerKg { get; set; }

        public string GetRoute()
        {
            return Route;
        }
        /// <summary>
        /// Returns the color for the drug's class; throws if Type has no entry in DrugColor.
        /// </summary>
        public Color GetColor()
        {
            return DrugTypeColor.DrugColor[Type];
        }
        public string GetDisplayName()
        {
            return DisplayName;
        }
        public double GetDose_low()
        {
            return LowDose;
        }
        public double GetDose_high()
        {
            return HighDose;
        }
        public string GetUnits()
        {
            return Units;
        }
        /// <summary>
        /// Returns MaxDose whatever IsMax holds; this getter does not check it.
        /// </summary>
        public double GetDose_max()
        {
            return MaxDose;
        }
    }
}

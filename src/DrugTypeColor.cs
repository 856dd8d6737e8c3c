/*
 * Defines named opaque colors for drug classes and headings, and a dictionary from DrugType to
 * color that DrugProperties.GetColor reads. Several dictionary entries use platform Colors such as
 * White, Gray and Maroon directly instead of a named field.
 */
using Microsoft.Maui.Graphics;
using System.Collections.Generic;

namespace AnesthesiaCrossPlatform
{
    public static class DrugTypeColor
    {
        /// <summary>
        /// Each color is built from red, green, blue and alpha values in the 0–255 range; an alpha
        /// of 255 makes it fully opaque.
        /// </summary>
        public static readonly Color TypeInduction = Color.FromRgba(255, 232, 0, 255);
        public static readonly Color TypeParalytic = Color.FromRgba(255, 114, 118,255);
        public static readonly Color TypeOpioid = Color.FromRgba(113, 197, 232, 255);
        public static readonly Color TypePressor = Color.FromRgba(214, 191, 221, 255);
        public static readonly Color TypeLocal = Color.FromRgba(175, 169, 160, 255);
        public static readonly Color TypeCode = Colors.White;
        public static readonly Color TypeAnticholinergic = Color.FromRgba(164, 214, 94, 255);
        public static readonly Color TypeBenzo = Color.FromRgba(255, 165, 0, 255); 
        /// <summary>
        /// DrugType.Other maps to Colors.White rather than to this field, so GetColor never returns
        /// it.
        /// </summary>
        public static readonly Color TypeOther = Color.FromRgba(249, 249, 249, 255);

        /// <summary>
        /// Shared by the heading-like categories in the dictionary so that they all look alike.
        /// </summary>
        public static readonly Color TypeHeader = Colors.DarkGray;
        /// <summary>
        /// Has the same components as TypePressor, so Iso and Pressor entries show the same color.
        /// </summary>
        public static readonly Color ColorPurple = Color.FromRgba(214, 191, 221, 255);
        public static readonly Color ColorOrange = Color.FromRgba(255, 130, 0, 255);
        public static readonly Color ColorBlue = Color.FromRgba(65, 182, 230, 255);


        /// <summary>
        /// Light tints for reversal, antiemetic and hypotensive categories; only the first two
        /// appear in the dictionary.
        /// </summary>
        public static readonly Color TypeReversal = Color.FromRgba(255, 235, 235, 255);
        public static readonly Color TypeAntiemetic = Color.FromRgba(239, 190, 125,255);
        public static readonly Color TypeHypotensive = Color.FromRgba(248,235,252, 255);


        /// <summary>
        /// Every DrugType displayed through GetColor needs an entry here, otherwise the lookup
        /// throws KeyNotFoundException. Several heading categories share TypeHeader, and Sevo
        /// reuses the induction yellow.
        /// </summary>
        public static readonly Dictionary<DrugType, Color> DrugColor = new Dictionary<DrugType, Color>
        {
            { DrugType.Anticholinergic, TypeAnticholinergic },
            { DrugType.Emergency, TypeHeader },
            { DrugType.Code, TypeCode },
            { DrugType.RSI, TypeHeader },
            { DrugType.Premeds, TypeHeader },
            { DrugType.Premedication, TypeHeader },
            { DrugType.Induction, TypeInduction },
            { DrugType.Benzo, TypeBenzo },
            { DrugType.Header, TypeHeader },
            { DrugType.Inhalational, TypeHeader },
            { DrugType.Paralytic, TypeParalytic },
            { DrugType.Reversal, TypeReversal },
            { DrugType.Opioid, TypeOpioid },
            { DrugType.Other, Colors.White },
            { DrugType.Antiemetic, TypeAntiemetic },
            { DrugType.Uterotonic, Colors.Gray },
            { DrugType.UterineRelaxant, Colors.Gray },
            { DrugType.Pressor, TypePressor },
            { DrugType.LocalAnesthetic, TypeLocal },
            { DrugType.Sevo, TypeInduction },
            { DrugType.Iso, ColorPurple },
            { DrugType.Des, ColorBlue },
            { DrugType.Halo, Colors.Maroon }
            
        };
    }
}

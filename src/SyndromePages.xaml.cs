/*
 * Code-behind for a XAML page whose constructor only loads its markup through InitializeComponent,
 * plus SyndromeClass, a plain holder of settable string fields, one per clinical topic from airway
 * through credits.
 */
namespace AnesthesiaCrossPlatform;

public partial class SyndromePages : ContentPage
{

    public SyndromePages()
    {
        InitializeComponent();
    }


}

/// <summary>
/// Holds no logic; every property is a string that stays null until something sets it.
/// </summary>
public class SyndromeClass
{
    public string Syndrome { get; set; }
    public string BriefSummary { get; set; }
    public string Airway { get; set; }
    public string Cardiac { get; set; }
    public string Pulmonary { get; set; }
    public string Renal { get; set; }
    public string Hepatic { get; set; }
    public string Spine { get; set; }
    public string Neurological { get; set; }
    public string Musculoskeletal { get; set; }
    public string Gastrointestinal { get; set; }
    public string Skin { get; set; }
    public string MedicationCautions { get; set; }
    public string Hematologic { get; set; }
    public string Endocrine { get; set; }
    public string FEN { get; set; }
    public string Other { get; set; }
    public string References { get; set; }
    public string Credits { get; set; }
}

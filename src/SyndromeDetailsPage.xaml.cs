/*
 * Shows one syndrome's details by binding the page to the object it was built with, and opens a
 * PubMed search for that syndrome plus anesthesia in the system browser when clicked.
 */
using System;
using System.Net;
using Microsoft.Maui.ApplicationModel;
using System.Net.Http;
namespace AnesthesiaCrossPlatform
{
    public partial class SyndromeDetailsPage : ContentPage
    {
        public SyndromeClass syndromesent;
        public SyndromeDetailsPage(SyndromeClass syndrome)
        {
            syndromesent = syndrome;
            InitializeComponent();
            BindingContext = syndrome;

        }
        //Send search to pubmed from this page
        public async void OnPubmedClicked(object sender, EventArgs e)
        {
            // A page built with a null syndrome opens nothing on click.
            if (syndromesent != null)
            {
                string search = "https://pubmed.ncbi.nlm.nih.gov/?term=";
                // UrlEncode turns spaces into '+', so "Marfan syndrome" yields
                // term=Marfan+syndrome+anesthesia with results sorted by date.
                string searchincludeanesthesia = search + WebUtility.UrlEncode(syndromesent.Syndrome) + "+anesthesia&sort=date";
                var uri = new Uri(searchincludeanesthesia);
                await Browser.Default.OpenAsync(uri, BrowserLaunchMode.SystemPreferred);
            }
        }
    }
}

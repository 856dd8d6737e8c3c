/*
 * Keeps a local SQLite store of favorite drugs behind a shared async connection. The constructor
 * opens the connection and creates the Favorite table, so Init must run before any other method
 * here uses the connection. SetupDBs seeds six default favorites once per install, tracked by a
 * preference flag. The get, insert and delete methods read and change that table, reporting errors
 * through alert dialogs instead of throwing.
 */
using AnesthesiaCrossPlatform;
using SQLite;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Timers;

using Microsoft;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Accessibility;
using Microsoft.Maui.Animations;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls.PlatformConfiguration;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Hosting;
using Microsoft.Maui.Layouts;
using Microsoft.Maui.LifecycleEvents;
using Microsoft.Maui.Storage;
using System.IO;
using System.Net.Http;

namespace AnesthesiaCrossPlatform
{
    public class Dbc
    {
        private const string DatabaseFilename = "anesthesiologist1.db3";
        /// <summary>
        /// Static, so every Dbc instance shares one connection; each new instance replaces it with
        /// a fresh one on the same file.
        /// </summary>
        static SQLiteAsyncConnection dbc;

        public Dbc()
        {
            //here we are performing an unsafe call!!!
            Init();
        }
        public void Init()
        {
            // The file lives in the app's local data folder, so it persists across launches.
            string databasePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), DatabaseFilename);
            dbc = new SQLiteAsyncConnection(databasePath, storeDateTimeAsTicks: true);
            // Waits synchronously so the table exists before the constructor returns.
            dbc.CreateTableAsync<Favorite>().Wait();
        }

        public async void Toast(string message)
        {
            // Alerts must be shown on the UI thread, so the call is sent there from whatever
            // thread raised the error.
            await MainThread.InvokeOnMainThreadAsync(async () =>
            {
                await Application.Current.MainPage.DisplayAlert("", message, "OK");
            });
        }

        public async Task SetupDBs()
        {
            try
            {
                // The flag is stored before the inserts, so a later call returns early even if an
                // insert below threw.
                bool dbsetup = Preferences.Get("dbsetup1", false);
                if (!dbsetup)
                    Preferences.Set("dbsetup1", true);
                else
                    return; //already set up

                // Each seed stores its enum value cast to int, and FavePos stays at its default of
                // 0.
                var faves = new List<Favorite>
                {
                    new () { FaveInt=(int)Drug.Fentanyl }, new () { FaveInt=(int)Drug.Propofol },
                    new () { FaveInt=(int)Drug.Rocuronium3 }, new () { FaveInt=(int)Drug.Zofran },
                    new () { FaveInt=(int)Drug.Neostigmine }, new () { FaveInt=(int)Drug.Sugammadex}
                };

                foreach (Favorite fvo in faves)
                {
                    await dbc.InsertAsync(fvo);
                }
            }
            catch (Exception e)
            {
                await Application.Current.MainPage.DisplayAlert("Error", "setupdbs " + e.Message, "OK");
            }
        }

        public Task<List<Favorite>> GetFavorites()
        {
            try
            {
                return dbc.Table<Favorite>().ToListAsync();
            }
            catch (Exception e)
            {
                Application.Current.MainPage.DisplayAlert("Error", "getFaves " + e.Message, "OK");
                return null;
            }
        }
        public async Task DeleteFavorite(int fave)
        {
            try
            {
                // Looks up by the primary key _id, not by FaveInt; if no row has that key, nothing
                // is deleted.
                Favorite fvo = await dbc.FindAsync<Favorite>(fave);
                if (fvo != null)
                    await dbc.DeleteAsync(fvo);
            }
            catch (Exception e)
            {
                await Application.Current.MainPage.DisplayAlert("Error", "deleteFave " + e.Message, "OK");
            }
        }
        public async Task InsertFavorite(int fave)
        {
            try
            {
                // The database assigns a new _id on each insert, so several rows with the same
                // FaveInt can coexist.
                Favorite fvo = new() { FaveInt = fave };
                await dbc.InsertAsync(fvo);
            }
            catch (Exception e)
            {
                Toast("insertFave " + e.ToString());
            }
        }

        /// <summary>
        /// One row per favorite; the seeded rows store a Drug value in FaveInt.
        /// </summary>
        public class Favorite
        {
            [PrimaryKey, AutoIncrement]
            public int _id { get; set; }
            public int FaveInt { get; set; }
            public int FavePos { get; set; }
        }
    }
}

/*
 * Builds a code-blue training screen. It lays out a scrollable four-column grid holding a count-up
 * code timer with timed cues, CPR and epinephrine countdown timers, one-tap event buttons and a
 * set of reference tabs. Every timer and event button prepends a timestamped line to one shared
 * event log string, which is shown on the page and saved to Preferences after each change. A
 * weight entry and a unit picker convert the weight to kilograms, save both values, and rebuild a
 * weight-based emergency drug list through MainPage helpers. Tab buttons call SelectTab to show
 * one reference view while the log stays visible. Lifecycle overrides keep the screen awake, guard
 * the back button while the CPR or epinephrine timer runs, and detach the shared back handler once
 * the page is popped.
 */
using System;
using System.Collections.Generic;
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Storage;
using AnesthesiaCrossPlatform.Resources.Strings;

namespace AnesthesiaCrossPlatform
{
    public class CodePage : ContentPage
    {

    #region Local/Main Variables
            /// <summary>
            /// Shows the whole event log text. The constructor, every logging handler and the clear
            /// button reassign its Text after they change _eventLog.
            /// </summary>
            Label logLabel = new Label { FontSize = 9 };
            /// <summary>
            /// Epinephrine and CPR countdown timers. Both log through logCountDownButton, and
            /// OnBackButtonPressed checks their IsRunning before it lets the page go.
            /// </summary>
            CountdownButton _epiButton, _cprbutton;
            CountupButton _countupButton;
            /// <summary>
            /// Newest-first log: each entry is "time: 'text'" plus a newline, prepended to the
            /// existing string. For example, after opening the page and pressing Shock, the string
            /// reads the Shock line, then this visit's Event Log header, then whatever was stored
            /// before.
            /// </summary>
            string _eventLog;
            Label audioLabel;
            StackLayout _tabsLayout;
            /// <summary>
            /// Text-only reference tabs. Each one is a ContentView wrapping a single label filled
            /// from AppResources.
            /// </summary>
            ContentView _peaAsystoleView, _vfUnstableVTView, _bradyTachyView;
            StackLayout linkslayout;
            /// <summary>
            /// Weight as typed, in the unit chosen by weightunits. It is loaded from the "weight1"
            /// preference, with 25 as the default.
            /// </summary>
            private float weight;
            /// <summary>
            /// Picker index: 0 means pounds and 1 means kilograms, matching the order of the picker
            /// items. The default is 1.
            /// </summary>
            private int weightunits;
            /// <summary>
            /// Weight in kilograms, handed to MainPage for the dose lines. It is recomputed from
            /// weight and weightunits in the constructor and in both weight handlers; any unit
            /// index other than 0 or 1 leaves it unchanged.
            /// </summary>
            double codekg;
            StackLayout weightll;
            /// <summary>
            /// Tab selector buttons. Their click handlers pass indexes 0 to 7 to SelectTab in this
            /// order.
            /// </summary>
            CodeButton peaAsystoleButton = new CodeButton { Text = "PEA/Asys" },
                    vfUnstableVTButton = new CodeButton { Text = "VF/Unst VT" },
                    bradyTachyButton = new CodeButton { Text = "BradyTachy" },
                    linksbutton = new CodeButton { Text = "Links" },
                    medsButton = new CodeButton { Text = "Meds" },
                    handtButton = new CodeButton { Text = "H & T" },
                    pocusButton = new CodeButton { Text = "POCUS" },
                    eventLogButton = new CodeButton { Text = "Event Log" };
            /// <summary>
            /// emergencymedll and handtll are created here so later code can clear and refill them
            /// in place. Because _medsView holds emergencymedll, a rebuilt drug list appears
            /// without relinking the layout.
            /// </summary>
            StackLayout _medsView, _POCUSview, _eventLogView, emergencymedll = new StackLayout(), handtll = new StackLayout();
            MainPage mainPage;
            Entry et_wt;
            Picker rg_wt;
            List<CountdownButton> _countdownButtons = new List<CountdownButton>();
            /// <summary>
            /// Created as a field because the constructor hands it to the count-up button before
            /// any grid rows are laid out.
            /// </summary>
            Grid grid = new Grid();
            /// <summary>
            /// Kept as a field so OnNavigatedFrom can unsubscribe the very same delegate from the
            /// shared toolbar item.
            /// </summary>
            EventHandler backClicked;
    #endregion

        /// <summary>
        /// Builds the whole page in one pass, in this order: event log state, timers and their log
        /// handlers, tab views, the weight and drug section, then the grid rows from top to bottom.
        /// It ends by showing the meds tab.
        /// </summary>
        public CodePage()
        {
            // This handler is attached to a toolbar item shared through AppShell until the page
            // leaves the stack. It pops only when there is a page to return to, so the root page
            // is never popped.
            backClicked = async (s,e) =>
            {
                if (Shell.Current.Navigation.NavigationStack.Count > 1)
                {
                    await Shell.Current.Navigation.PopAsync();
                }
            };
            AppShell.backtbi.Clicked += backClicked;
            // Each construction puts a header with the current time above the stored log. The next
            // saved entry writes that header back, so headers from visits that logged something
            // accumulate until the log is cleared.
            _eventLog = "\nEvent Log:" + DateTime.Now.ToString() + "\n" + Preferences.Get("eventlog", "");

            // Cues are keyed by time elapsed since the start: 1 s, 30 s, 1 min, 5 min and 6 min.
            _countupButton = new CountupButton("Start Code Blue", new List<(TimeSpan time, string message)>
            {
                (TimeSpan.FromSeconds(1), "Code blue called. Initiate high quality C P R and call for help and A E D."),
                (TimeSpan.FromSeconds(30), "Thirty seconds. If the initial rhythm is V F or unstable V T, defibrillate as soon as possible and continue C P R without pulse check."),
                (TimeSpan.FromMinutes(1), "One minute has passed since Code Blue called. Call for ultrasound for POE CUSS once personnel have started to arrive."),
                (TimeSpan.FromMinutes(5), "Five minutes have passed. Consider reviewing H and T for causes. Consider POE CUSS exam."),
                (TimeSpan.FromMinutes(6), "Six minutes have passed. If V F or unstable V T, consider lidocaine or amiodarone after second shock.")
            }, grid, "", " (Pause)");
            _countupButton.Clicked += (s, e) =>
            {
                var button = s as CountupButton;
                // The first click is logged as a plain start, and ClickedAlready is set right
                // after. Every later click is logged as a pause or restart: three clicks give one
                // plain line and two lines ending in "Pause/Restart".
                if (button.ClickedAlready is false)
                {
                    _eventLog = $"{DateTime.Now}: '{button.InitialText}'\n" + _eventLog;
                }
                else
                {
                    _eventLog = $"{DateTime.Now}: '{button.InitialText} Pause/Restart'\n" + _eventLog;
                }
                button.ClickedAlready = true;

                logLabel.Text = _eventLog;
                // Saved after each entry so the log survives leaving and reopening the page.
                Preferences.Set("eventlog", _eventLog);
            };

            logLabel.Text = _eventLog;

            // Epinephrine timer: 180 seconds, with a warning cue at 30 seconds left.
            _epiButton = new CountdownButton("Epi In", 180, "Epinephrine is due.", 30, "Thirty seconds until epinephrine is due.", null);
            _epiButton.Clicked += logCountDownButton;

            // CPR round timer: 120 seconds, with a warning at 30 seconds left. Unlike the
            // epinephrine timer, it passes "RestartCPR" as its last argument.
            _cprbutton = new CountdownButton("StartCPR", 2 * 60, "Two minutes of C P R complete. Consider rhythm check and shock if indicated.", 30, "Thirty seconds left in C P R round. Consider POE CUSS for rhythm check.", "RestartCPR");
            _cprbutton.Clicked += logCountDownButton;


            //Link tracked timers
            _countdownButtons.Add(_epiButton);
            _countdownButtons.Add(_cprbutton);

            // Each tab button passes its index to SelectTab. These numbers must stay in step with
            // the index tests inside SelectTab.
            peaAsystoleButton.Clicked += (s, e) => { SelectTab(0); };
            vfUnstableVTButton.Clicked += (s, e) => { SelectTab(1); };
            bradyTachyButton.Clicked += (s, e) => { SelectTab(2); };
            linksbutton.Clicked += (s, e) => { SelectTab(3); };
            medsButton.Clicked += (s, e) => { SelectTab(4); };
            handtButton.Clicked += (s, e) => { SelectTab(5); };
            pocusButton.Clicked += (s, e) => { SelectTab(6); };
            eventLogButton.Clicked += (s, e) => { SelectTab(7); };
            
            _peaAsystoleView = new ContentView
            {
                Content = new Label { Text = AppResources.PEAAsystole }
            };

            _vfUnstableVTView = new ContentView
            {
                Content = new Label { Text = AppResources.VFUnstVT }
            };

            _bradyTachyView = new ContentView
            {
                Content = new Label { Text = AppResources.BradyTachy }
            };
            mainPage = new MainPage();
            // These preference keys are the same ones the two weight handlers write, so the last
            // weight and unit entered are restored here.
            weight = Preferences.Get("weight1", 25f);
            weightunits = Preferences.Get("weightunits1", 1);
            switch (weightunits)
            {
                // Pounds are converted by dividing by 2.2, so a saved 44 lb gives a codekg of 20.
                // With the defaults of 25 and kilograms, codekg is 25.
                case 0: codekg = weight /2.2; break;
                case 1: codekg = weight; break;
            }
            // This must run before the layout below, which places weightll. Setting the picker's
            // SelectedIndex inside it already raises the units handler, which recomputes the doses
            // once.
            _constructWeightLL();
            // Fills emergencymedll for the loaded weight. If the picker handler has already filled
            // it, this rebuild replaces that list rather than adding a second one.
            updateEmergencyMeds();


            #region Weight, Resources, and 4th Button View versions
            _medsView = new StackLayout{
                    Children = { weightll, emergencymedll }
            };
            
            handtll.Children.Clear();
            handtll.Children.Add(mainPage.GetHeaderLine(AppResources.ReversibleCausesCardiacArrest, Colors.Gray, false, -1200));
            // The H causes and the T causes are each joined with newlines into one string. The two
            // strings become the two text arguments of a single line.
            handtll.Children.Add(mainPage.GetLine(AppResources.H1 + "\n" +
                                                  AppResources.H2 + "\n" +
                                                  AppResources.H3 + "\n" +
                                                  AppResources.H4 + "\n" +
                                                  AppResources.H5 + "\n" +
                                                  AppResources.H6 + "\n" +
                                                  AppResources.H7 + "\n",
                                                 Colors.White, AppResources.T1 + "\n" +
                                                  AppResources.T2 + "\n" +
                                                  AppResources.T3 + "\n" +
                                                  AppResources.T4 + "\n" +
                                                  AppResources.T5 + "\n" +
                                                  AppResources.T6 + "\n", Colors.White, -1204,true));
            // Shows the image resource scaled to fit its bounds while keeping its aspect ratio.
            Image image = new Image
            {
                Source = "subcostal.png",
                Aspect = Aspect.AspectFit
            };
            _POCUSview = new StackLayout
            {
                Children = { new Label{ Text = AppResources.POCUS }, image
                , getLink("External: Subcostal Web Reference", $"https://e-echocardiography.com/page/page.php?UID=1429484762")}
            };

            Button clearBtn = new Button { Text = "❌", TextColor = Colors.Red }, exportBtn = new Button { Text = "📧", TextColor = Colors.Blue };
            logLabel.Text = _eventLog;

            clearBtn.Clicked += async (s, e) =>
            {
                // Clearing asks for confirmation first. On Yes, the log restarts from a fresh
                // header and the stored copy is overwritten, so entries from earlier visits are
                // lost too.
                bool answer = await this.DisplayAlert("Confirm", "Are you sure you want to clear the log?", "Yes", "No");
                if (answer)
                {
                    _eventLog = "\nEvent Log:" + DateTime.Now.ToString() + "\n";
                    logLabel.Text = _eventLog;
                    Preferences.Set("eventlog", _eventLog);
                }
            };
            exportBtn.Clicked += async (s, e) =>
            {
                // Asks before composing an email, because that leaves the app while timers may be
                // running.
                bool answer = await this.DisplayAlert("Warning", "You are about to leave the app. This may interrupt running timers. Do you want to continue?", "Exit App to Email", "Stay in App");
                if (answer)
                {
                    // The body is the current log text. The recipient list is empty, so the
                    // recipients are chosen in the mail app.
                    Microsoft.Maui.ApplicationModel.Communication.EmailMessage message = new Microsoft.Maui.ApplicationModel.Communication.EmailMessage
                    {
                        Subject = "Event Log",
                        Body = _eventLog,
                        To = new List<string>()
                    };
                    // Any failure to open the composer, such as a device without email support, is
                    // caught and ignored, and the page stays as it was.
                    try
                    {
                        await Microsoft.Maui.ApplicationModel.Communication.Email.ComposeAsync(message);
                    }
                    catch (Exception)
                    {

                    }
                }
            };
            // External references built with getLink. Each one opens only after the user confirms
            // leaving the app.
            linkslayout = new StackLayout {
                Children = { getLink("PALS Main Reference", $"https://cpr.heart.org/en/resuscitation-science/cpr-and-ecc-guidelines/pediatric-basic-and-advanced-life-support"),
                              getLink("PALS: BLS Single Rescuer", $"https://cpr.heart.org/-/media/CPR-Files/CPR-Guidelines-Files/Algorithms/AlgorithmBLS_Ped_Single_Rescuer_200624.pdf"),
                              getLink("PALS: BLS 2 Rescuer", $"https://cpr.heart.org/-/media/CPR-Files/CPR-Guidelines-Files/Algorithms/AlgorithmBLS_Ped_2_Rescuers_200624.pdf"),
                              getLink("PALS: Cardiac Arrest", $"https://cpr.heart.org/-/media/CPR-Files/CPR-Guidelines-Files/Algorithms/AlgorithmPALS_CA_200707.pdf"),
                              getLink("PALS: Tachycardia with a Pulse", $"https://cpr.heart.org/-/media/CPR-Files/CPR-Guidelines-Files/Algorithms/AlgorithmPALS_Tachycardia_200618.pdf"),
                              getLink("PALS: Bradycardia with a Pulse", $"https://cpr.heart.org/-/media/CPR-Files/CPR-Guidelines-Files/Algorithms/AlgorithmPALS_Bradycardia_200707.pdf")
                }
            };
            #endregion


            // Tab content container that holds all tab contents
            _tabsLayout = new StackLayout
            {
                Children = { _peaAsystoleView, _vfUnstableVTView, _bradyTachyView, linkslayout, _medsView, handtll, _POCUSview}
            };


            // The switch is stored in the static App.audioSwitch, where code outside this page can
            // read whether spoken cues are on.
            Switch _audioSwitch = new Switch();
            _audioSwitch.HorizontalOptions = LayoutOptions.Center;
            _audioSwitch.VerticalOptions = LayoutOptions.Center;
            _audioSwitch.WidthRequest = 60;
            App.audioSwitch = _audioSwitch;
            // Starts empty; the Toggled handler below supplies its text.
            audioLabel = new Label { Text = "" };
            audioLabel.HorizontalOptions = LayoutOptions.Center;
            audioLabel.VerticalOptions = LayoutOptions.Center;
            audioLabel.HorizontalTextAlignment = TextAlignment.Center;
            audioLabel.VerticalTextAlignment = TextAlignment.Center;
            audioLabel.FontAttributes = FontAttributes.Bold;
            // This handler must be attached before IsToggled is set below; otherwise the label
            // would stay empty.
            App.audioSwitch.Toggled += (s, e) => {
                if (App.audioSwitch.IsToggled)
                {
                    audioLabel.Text = "Speech Cues\nOn";
                }
                else
                {
                    audioLabel.Text = "Speech Cues\nOff";
                }
            };
            // The switch starts off, so turning it on raises Toggled, which sets the label to the
            // "On" text.
            App.audioSwitch.IsToggled = true;

            // Four columns of equal width.
            for (int i = 0; i < 4; ++i)
            {
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                
            }
            // Ten rows: rows 0 to 8 size to their content, and row 9 takes the remaining height
            // for the tab content and the event log.
            for (int i = 0; i < 10; ++i)
            {
                grid.RowDefinitions.Add(new RowDefinition { Height = i == 9 ? GridLength.Star : GridLength.Auto });
            }
            // Starts at -1 so that the increment before each block yields rows 0 through 9 in
            // order. Adding or removing a block shifts every row below it.
            int row = -1;

            // Row 0: the notice spans three columns, with the speech cue state in column 3.
            row++;
            var label = new Label { Text = "Code Assistant\nFor training/sim only. Timers will fail if page is left.", HorizontalTextAlignment = TextAlignment.Center, FontAttributes = FontAttributes.Bold };
            grid.Children.Add(label);
            Grid.SetColumn(label, 0);
            Grid.SetColumnSpan(label, 3);
            Grid.SetRow(label, row);
            grid.Children.Add(audioLabel);
            Grid.SetColumn(audioLabel, 3);
            Grid.SetRow(audioLabel, row);

            // Row 1: the count-up code timer, beside the speech switch.
            row++;
            grid.Children.Add(_countupButton);
            Grid.SetColumn(_countupButton, 0);
            Grid.SetColumnSpan(_countupButton, 3);
            Grid.SetRow(_countupButton, row);
            grid.Children.Add(_audioSwitch);
            Grid.SetColumn(_audioSwitch, 3);
            Grid.SetRow(_audioSwitch, row);

            //logging

            row++;
            // Row 2: a header spanning all four columns.
            var loggableEventsLabel = new Label { Text = "CPR Loggable Events (CPR, Epi have timers)", HorizontalTextAlignment = TextAlignment.Center, FontAttributes = FontAttributes.Bold };
            
            grid.Children.Add(loggableEventsLabel);
            Grid.SetColumn(loggableEventsLabel, 0);
            Grid.SetColumnSpan(loggableEventsLabel, 4);
            Grid.SetRow(loggableEventsLabel, row);

            // Row 3: the CPR and epinephrine timers, plus the amiodarone and lidocaine event
            // buttons.
            row++;
            grid.Children.Add(_cprbutton);
            Grid.SetColumn(_cprbutton, 0);
            Grid.SetColumnSpan(_cprbutton, 1);
            Grid.SetRow(_cprbutton, row);
            grid.Children.Add(_epiButton);
            Grid.SetColumn(_epiButton, 1);
            Grid.SetColumnSpan(_epiButton, 1);
            Grid.SetRow(_epiButton, row);
            // Plain event buttons log through logButton, which writes their visible Text. Renaming
            // a button therefore changes what appears in the log.
            var amiobtn = new CodeButton { Text = "Amio In" };
            amiobtn.Clicked += logButton;
            grid.Children.Add(amiobtn);
            Grid.SetColumn(amiobtn, 2);
            Grid.SetRow(amiobtn, row);
            var lidobtn = new CodeButton { Text = "Lido In" };
            lidobtn.Clicked += logButton;
            grid.Children.Add(lidobtn);
            Grid.SetColumn(lidobtn, 3);
            Grid.SetRow(lidobtn, row);

            // Row 4: shock, vascular access, arterial line and intubation events.
            row++;
            var shockbtn = new CodeButton { Text = "Shock" };
            shockbtn.Clicked += logButton;
            grid.Children.Add(shockbtn);
            Grid.SetColumn(shockbtn, 0);
            Grid.SetRow(shockbtn, row);
            var ivbtn = new CodeButton { Text = "IV/IO/CVC" };
            ivbtn.Clicked += logButton;
            grid.Children.Add(ivbtn);
            Grid.SetColumn(ivbtn, 1);
            Grid.SetRow(ivbtn, row);
            var artlinebtn = new CodeButton { Text = "ArtLine" };
            artlinebtn.Clicked += logButton;
            grid.Children.Add(artlinebtn);
            Grid.SetColumn(artlinebtn, 2);
            Grid.SetRow(artlinebtn, row);
            var intubatebtn = new CodeButton { Text = "Intubated" };
            intubatebtn.Clicked += logButton;
            grid.Children.Add(intubatebtn);
            Grid.SetColumn(intubatebtn, 3);
            Grid.SetRow(intubatebtn, row);

            // Row 5: POCUS exam, ECPR, ROSC and death events.
            row++;
            var poeCussBtn = new CodeButton { Text = "POCUS Exam" };
            poeCussBtn.Clicked += logButton;
            grid.Children.Add(poeCussBtn);
            Grid.SetColumn(poeCussBtn, 0);
            Grid.SetRow(poeCussBtn, row);
            var ecpr = new CodeButton { Text = "ECPR" };
            ecpr.Clicked += logButton;
            grid.Children.Add(ecpr);
            Grid.SetColumn(ecpr, 1);
            Grid.SetRow(ecpr, row);
            var roscbtn = new CodeButton { Text = "ROSC" };
            roscbtn.Clicked += logButton;
            grid.Children.Add(roscbtn);
            Grid.SetColumn(roscbtn, 2);
            Grid.SetRow(roscbtn, row);
            var deathbtn = new CodeButton { Text = "Death" };
            deathbtn.Clicked += logButton;
            grid.Children.Add(deathbtn);
            Grid.SetColumn(deathbtn, 3);
            Grid.SetRow(deathbtn, row);

            // Row 6: the reference section header, spanning all four columns.
            row++;
            var referenceLabel = new Label { Text = "Reference Information", HorizontalTextAlignment = TextAlignment.Center, FontAttributes = FontAttributes.Bold, };
            grid.Children.Add(referenceLabel);
            Grid.SetColumn(referenceLabel, 0);
            Grid.SetColumnSpan(referenceLabel, 4);
            Grid.SetRow(referenceLabel, row);

            // Row 7: the first four tab buttons, one per column.
            row++;
            // This placeholder is replaced on every pass, because the switch covers indexes 0 to
            // 3.
            CodeButton button = new CodeButton { };
            for (int i = 0; i < 4; i++)
            {
                switch (i)
                {
                    case 0: button = peaAsystoleButton; break;
                    case 1: button = vfUnstableVTButton; break;
                    case 2: button = bradyTachyButton; break;
                    case 3: button = linksbutton; break;
                }
                grid.Children.Add(button);
                Grid.SetColumn(button, i);
                Grid.SetRow(button, row);
            }

            // Row 8: the remaining four tab buttons.
            row++;
            for (int i = 0; i < 4; i++)
            {
                CodeButton button1;
                switch (i)
                {
                    case 0: button1 = medsButton; break;
                    case 1: button1 = handtButton; break;
                    case 2: button1 = pocusButton; break;
                    case 3: button1 = eventLogButton; break;
                    default:
                        // Never reached while the loop runs from 0 to 3. It ensures button1 is
                        // definitely assigned.
                        throw new InvalidOperationException("Unexpected index.");
                }
                grid.Children.Add(button1);
                Grid.SetColumn(button1, i);
                Grid.SetRow(button1, row);
            }

            // Row 9: tab content spans columns 0 to 2, and the event log sits in column 3.
            row++;
            Content = _tabsLayout;
            grid.Children.Add(_tabsLayout);
            Grid.SetColumn(_tabsLayout, 0);
            Grid.SetColumnSpan(_tabsLayout, 3);
            Grid.SetRow(_tabsLayout, row);

            // Log view: the clear and export buttons in a horizontal row, above the log label.
            _eventLogView = new StackLayout{
                        Orientation = StackOrientation.Vertical,
                        Children = { new StackLayout
                        {
                            Orientation= StackOrientation.Horizontal,
                            Children = {clearBtn, exportBtn}
                        }, logLabel}
            };
            Grid.SetColumn(clearBtn, 0);
            Grid.SetColumn(exportBtn, 1);
            grid.Children.Add(_eventLogView);
            Grid.SetColumn(_eventLogView, 3);
            Grid.SetRow(_eventLogView, row);

            //To make the view scrollable at the top-level:
            ScrollView scrollView = new ScrollView
            {
                Content = grid,
            };
            // The scroll view becomes the page content, so the whole grid scrolls when it is
            // taller than the screen.
            Content = scrollView;
            // Opens on the meds tab, which also sets every tab's visibility for the first time.
            SelectTab(4);
        }

#region functionextensions
    #region Weightll and event handlers
        /// <summary>
        /// Builds the weight row: a label, a numeric entry and an lb/kg picker. It reads weight and
        /// weightunits, so the constructor must load them first.
        /// </summary>
        public void _constructWeightLL()
        {
            weightll = new StackLayout
            {
                Orientation = StackOrientation.Horizontal
            };

            et_wt = new Entry { HorizontalTextAlignment = TextAlignment.Center, MaxLength = 10, Text = weight.ToString(), FontSize = 16 };
            // The selection is deferred through Dispatcher so that it runs after focus handling
            // finishes. With the whole text selected, the first keystroke replaces the old weight.
            et_wt.Focused += (sender, e) =>
            {
                Dispatcher.Dispatch(() =>
                {
                    Entry entry = sender as Entry;
                    entry.CursorPosition = 0;
                    entry.SelectionLength = entry.Text == null ? 0 : entry.Text.Length;
                });
            };
            et_wt.Keyboard = MainPage.whichNumericKeyboard();
            et_wt.WidthRequest = 60;
            et_wt.HeightRequest = 60;
            et_wt.TextChanged += Et_wt_TextChangedCode;
            weightll.Children.Add(new Label { Text = AppResources.WeightLabel, VerticalOptions = LayoutOptions.Center });
            weightll.Children.Add(et_wt);
            rg_wt = new Picker { Title = AppResources.WeightUnits, HorizontalTextAlignment = TextAlignment.Center, VerticalTextAlignment = TextAlignment.Center };
            // The handler is attached before SelectedIndex is set, so restoring the saved unit
            // recomputes codekg and the drug list.
            rg_wt.SelectedIndexChanged += Rg_wt_SelectedIndexChangedCode;
            List<string> list = new List<string>();
            list.Add("lb");
            // The item order fixes the mapping: index 0 is lb and index 1 is kg.
            list.Add("kg");
            rg_wt.ItemsSource = list;
            rg_wt.SelectedIndex = weightunits;
            weightll.Children.Add(rg_wt);
        }
        /// <summary>
        /// Text that does not parse as a float, such as an empty box or a lone minus sign, is
        /// ignored, and weight, the saved value and the drug list keep their previous state.
        /// Parsing uses the current culture's number format. Example: typing 44 with lb selected
        /// saves 44, sets codekg to 20 and rebuilds the list.
        /// </summary>
        public void Et_wt_TextChangedCode(object sender, Microsoft.Maui.Controls.TextChangedEventArgs e)
        {
            if (float.TryParse(e.NewTextValue, out float result))
            {
                weight = result;
                switch (weightunits)
                {
                    case 0: codekg = weight / 2.2; break;
                    case 1: codekg = weight; break;
                }
                Preferences.Set("weight1", weight);
                updateEmergencyMeds();
            }
        }
        /// <summary>
        /// Changing the unit keeps the number and only reinterprets it: switching 44 from kg to lb
        /// drops codekg from 44 to 20. An index of -1 (nothing selected) is saved as it is and
        /// leaves codekg unchanged.
        /// </summary>
        public void Rg_wt_SelectedIndexChangedCode(object sender, EventArgs e)
        {
            weightunits = rg_wt.SelectedIndex;
            switch (weightunits)
            {
                case 0: codekg = weight / 2.2; break;
                case 1: codekg = weight; break;
            }
            Preferences.Set("weightunits1", weightunits);
            updateEmergencyMeds();
        }
    #endregion
        /// <summary>
        /// Log handler for both countdown timers. It writes the button's _pausedText when Paused is
        /// set, and InitialText otherwise.
        /// </summary>
        public void logCountDownButton(object s, EventArgs e)
            {
            CountdownButton button = s as CountdownButton;
            if (button.Paused)
            {
                _eventLog = $"{DateTime.Now}: '{button._pausedText}'\n" + _eventLog;
            }
            else
            {
                _eventLog = $"{DateTime.Now}: '{button.InitialText}'\n" + _eventLog;
            }
            logLabel.Text = _eventLog;
            Preferences.Set("eventlog", _eventLog);
        }
        /// <summary>
        /// Shared log handler for every plain event button. The entry is the button's Text at the
        /// moment of the click.
        /// </summary>
        public void logButton(object s, EventArgs e)
        {
            CodeButton button = s as CodeButton;
            _eventLog = $"{DateTime.Now}: '{button.Text}'" + "\n" + _eventLog;
            logLabel.Text = _eventLog;
            Preferences.Set("eventlog", _eventLog);
        }
        /// <summary>
        /// Shows the view for index and disables only that tab's button. Indexes 0 to 6 map to the
        /// views in tab order, and index 7 hides all of them. The event log view is made visible
        /// and the event log button disabled on every call, whatever the index.
        /// </summary>
        private void SelectTab(int index)
        {
            _peaAsystoleView.IsVisible = index == 0;
            _vfUnstableVTView.IsVisible = index == 1;
            _bradyTachyView.IsVisible = index == 2;
            linkslayout.IsVisible = index == 3;
            _medsView.IsVisible = index == 4;
            handtll.IsVisible = index == 5;
            _POCUSview.IsVisible = index == 6;
            _eventLogView.IsVisible = true;

            peaAsystoleButton.IsEnabled = index != 0;
            vfUnstableVTButton.IsEnabled = index != 1;
            bradyTachyButton.IsEnabled = index != 2;
            linksbutton.IsEnabled = index !=3;
            medsButton.IsEnabled = index != 4;
            handtButton.IsEnabled = index != 5;
            pocusButton.IsEnabled = index != 6;
            eventLogButton.IsEnabled = false;
            mainPage = new MainPage();
        }

        /// <summary>
        /// Rebuilds the drug list from scratch, using a fresh MainPage whose kg is set to codekg
        /// first. Drug enum values are walked in declaration order: values with Route "Header"
        /// become gray header lines, and all others a drug line followed by a ruler. max caps the
        /// walk at 16 enum values, headers included, so with 2 headers among the first 16, 14 drugs
        /// appear.
        /// </summary>
        private void updateEmergencyMeds()
        {
            mainPage = new MainPage();
            mainPage.kg = codekg;
            StackLayout drugs = new StackLayout{Orientation = StackOrientation.Vertical};
            int count = 0;
            int max = 16;
            foreach (Drug drug in Enum.GetValues(typeof(Drug)))
            {
                DrugProperties drugProperties = DrugData.DrugInformation[drug];


                if (drugProperties.Route == "Header")
                {
                    drugs.Children.Add(mainPage.GetHeaderLine(drugProperties.DisplayName, Colors.DarkGray));
                }
                else
                {
                    drugs.Children.Add(mainPage.GetDrugLine(drug));
                    drugs.Children.Add(mainPage.ruler());
                }

                count++;
                if (count == max) { break; }
            }
            // Clearing and then adding swaps the whole list inside the one container that
            // _medsView already holds.
            emergencymedll.Children.Clear();
            emergencymedll.Children.Add(drugs);
            
        }
#endregion

        /// <summary>
        /// Reloads weight and unit from Preferences each time the page appears. codekg and the drug
        /// list are not recomputed here; they follow the next entry or picker change. The screen is
        /// kept awake until OnDisappearing turns this off.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            weight = Preferences.Get("weight1", 25f);
            weightunits = Preferences.Get("weightunits1", 1);
            DeviceDisplay.Current.KeepScreenOn = true;
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            DeviceDisplay.Current.KeepScreenOn = false;
            // Leaves a "fromcpr" flag set to true in Preferences each time the page disappears.
            Preferences.Set("fromcpr", true);
            
        }
        protected override void OnNavigatedFrom(NavigatedFromEventArgs args)
        {
            base.OnNavigatedFrom(args);
            // Once popped, the page lets go of the shared back button, so one tap pops one page.
            if (args.NavigationType != NavigationType.Push)
                AppShell.backtbi.Clicked -= backClicked;
        }
        /// <summary>
        /// While the CPR or epinephrine timer runs, the hardware back press is consumed and a
        /// dialog decides whether to leave. The count-up timer is not checked. Returning true stops
        /// the default back navigation.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if (_epiButton.IsRunning || _cprbutton.IsRunning)
            {

                ShowExitConfirmation();
                return true; // Cancel back button press
            }

            return base.OnBackButtonPressed(); // Allow back button press
        }

        /// <summary>
        /// async void because it is started from the synchronous back handler. It pops through this
        /// page's own Navigation.
        /// </summary>
        private async void ShowExitConfirmation()
        {

            var result = await DisplayAlert("Warning", "Leaving this page may cause failure of the running timer announcements. Do you wish to proceed?", "Exit the Page", "Stay on the Page");
            if (result)
            {
                // Leaves the page only after the user confirms.
                await Navigation.PopAsync();
            }
        }

        

        /// <summary>
        /// Builds a tappable label that opens the URL in the system browser only after the user
        /// confirms leaving. The alert is shown on Application.Current.MainPage. The Uri is built
        /// at tap time, so a malformed address throws then rather than when the link is created.
        /// </summary>
        private View getLink(string text, string URL)
        {
            var link = new Label{Text = text, TextColor = Colors.LightBlue, FontAttributes = FontAttributes.Bold};
            link.GestureRecognizers.Add(new TapGestureRecognizer
            {
                Command = new Command(async () => {
                    bool answer = await Microsoft.Maui.Controls.Application.Current.MainPage.DisplayAlert("Warning", "You are about to leave the app. This may interrupt running timers. Do you want to continue?", "Exit App to Web", "Stay in App");
                    if (answer)
                    {
                        await Microsoft.Maui.ApplicationModel.Browser.OpenAsync(new Uri(URL), Microsoft.Maui.ApplicationModel.BrowserLaunchMode.SystemPreferred);
                    }
                })
            });
            return link;
        }
    }
}

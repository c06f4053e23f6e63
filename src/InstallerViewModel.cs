/*
 * Drives an installer window through WPF binding. Each property raises RaisePropertyChanged, and
 * five visibility properties switch between the welcome, install, cancel, finish and error views.
 * The constructor sets the thread culture, reads the installed version and opens the session log
 * that every later AppendLogEntry call writes into. StartCommand builds a ProductUpdater, wires
 * its progress and completion callbacks and starts its worker. Progress reports become ProgressHub
 * routines that update the bar and download text. On completion, localized success or error text
 * is filled in and the matching view is shown; Finish and the cancel paths end the process.
 */
using System;
using System.Windows.Input;
using System.ComponentModel;
using System.Collections;
using System.IO;
using System.Diagnostics;
using System.Globalization;
using System.Windows.Threading;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;

public sealed class InstallerViewModel : ProgressBase
{
    [DllImport("user32.dll", CharSet = CharSet.Unicode)]
    private static extern uint RegisterWindowMessage(string message);

    [DllImport("user32.dll")]
    public static extern int PostMessage(int hWnd, int hMsg, int wParam, int lParam);

    #region Property

    private string _AppTitle = String.Empty;
    private string _WelcomeMessage = String.Empty;
    private string _Version = String.Empty;
    private string _DownloadMsg = String.Empty;
    private double _ProgressBarValue = 0;
    private string _ProgressBarText = String.Empty;
    private Visibility _CancelBtnVisibility = Visibility.Visible;
    private bool _IsEnabled_MainClose = true;

    /// <summary>
    /// Only the welcome view is visible at first; Start and OnFinished move between the other views
    /// by setting these properties.
    /// </summary>
    private Visibility _WelcomeViewVisibility = Visibility.Visible;
    private Visibility _InstallViewVisibility = Visibility.Collapsed;
    private Visibility _FinishViewVisibility = Visibility.Collapsed;
    private Visibility _ErrorViewVisibility = Visibility.Collapsed;
    private Visibility _CancelViewVisibility = Visibility.Collapsed;
    #endregion

    #region Localized
    /// <summary>
    /// Indexed by resource key to get localized text for labels and messages.
    /// </summary>
    private readonly Localizer prop = new Localizer();
    #endregion

    public Visibility CancelBtnVisibility
    {
        get { return this._CancelBtnVisibility; } 
        set
        {
            this._CancelBtnVisibility = value;
            RaisePropertyChanged("CancelBtnVisibility");
        }
    }
    public string AppTitle
    {
        get { return this._AppTitle; }
        set
        {
            this._AppTitle = value;
            RaisePropertyChanged("AppTitle");
        }
    }
    public string WelcomeMessage
    {
        get { return this._WelcomeMessage; }
        set
        {
            this._WelcomeMessage = value;
            RaisePropertyChanged("WelcomeMessage");
        }
    }
    public string Version
    {
        get { return this._Version; }
        set
        {
            this._Version = value;
            RaisePropertyChanged("Version");
        }
    }
    public string DownloadMsg
    {
        get { return this._DownloadMsg; }
        set
        {
            this._DownloadMsg = value;
            RaisePropertyChanged("DownloadMsg");
        }
    }
    public double ProgressBarValue
    {
        get { return this._ProgressBarValue; }
        set
        {
            this._ProgressBarValue = value;
            RaisePropertyChanged("ProgressBarValue");
        }
    }
    public string ProgressBarText
    {
        get { return this._ProgressBarText; }
        set
        {
            this._ProgressBarText = value;
            RaisePropertyChanged("ProgressBarText");
        }
    }
    public bool IsEnabled_MainClose
    {
        get { return this._IsEnabled_MainClose; }
        set
        {
            this._IsEnabled_MainClose = value;
            RaisePropertyChanged("IsEnabled_MainClose");
        }
    }
    public Visibility WelcomeViewVisibility
    {
        get { return this._WelcomeViewVisibility; }
        set
        {
            // Each visibility change is logged before it is stored. The entry is lost if the
            // session log has not been created yet.
            FileLogger.AppendLogEntry("WelcomeViewVisibility", "WelcomeViewVisibility = " + value.ToString());
            this._WelcomeViewVisibility = value;
            RaisePropertyChanged("WelcomeViewVisibility");
        }
    }
    public Visibility InstallViewVisibility
    {
        get { return this._InstallViewVisibility; }
        set
        {
            FileLogger.AppendLogEntry("InstallViewVisibility", "WelcomeViewVisibility = " + value.ToString());
            this._InstallViewVisibility = value;
            RaisePropertyChanged("InstallViewVisibility");
        }
    }
    public Visibility FinishViewVisibility
    {
        get { return this._FinishViewVisibility; }
        set
        {
            FileLogger.AppendLogEntry("FinishViewVisibility", "WelcomeViewVisibility = " + value.ToString());
            this._FinishViewVisibility = value;
            RaisePropertyChanged("FinishViewVisibility");
        }
    }
    public Visibility ErrorViewVisibility
    {
        get { return this._ErrorViewVisibility; }
        set
        {
            FileLogger.AppendLogEntry("ErrorViewVisibility", "WelcomeViewVisibility = " + value.ToString());
            this._ErrorViewVisibility = value;
            RaisePropertyChanged("ErrorViewVisibility");
        }
    }
    public Visibility CancelViewVisibility
    {
        get { return this._CancelViewVisibility; }
        set
        {
            FileLogger.AppendLogEntry("CancelViewVisibility", "WelcomeViewVisibility = " + value.ToString());
            this._CancelViewVisibility = value;
            RaisePropertyChanged("CancelViewVisibility");
        }
    }
    public ICommand CancelCommand
    {
        get
        {
            // Each get returns a new command. This one pauses the updater and swaps the install
            // view for the cancel view; Updater is only set by Start, so this needs Start to have
            // run.
            return new RelayCommand(() =>
            {
                FileLogger.AppendLogEntry("ViewModel", "View_CloseClick");
                Updater.SetPaused(true);

                CancelViewVisibility = Visibility.Visible;
                InstallViewVisibility = Visibility.Collapsed;
            });
        }
    }

    public ICommand CancelViewCancelCommand
    {
        get
        {
            // Reverses CancelCommand: resumes the updater and shows the install view again.
            return new RelayCommand(() =>
            {
                FileLogger.AppendLogEntry("ViewModel", "View_CloseClick");
                Updater.SetPaused(false);
                InstallViewVisibility = Visibility.Visible;
                CancelViewVisibility = Visibility.Collapsed;
            });
        }
    }

    public ICommand StartCommand
    {
        get
        {
            return new RelayCommand( this.Start );
        }
    }

    public ICommand FinishCommand
    {
        get
        {
            return new RelayCommand(Finish);
        }
    }

    public ICommand FinishViewCancelCommand
    {
        get
        {
            return new RelayCommand( FinishViewCancel );
        }
    }

    private IInstallView _View;
    private ProductUpdater _Updater;
    public IInstallView View 
    {
        get { return _View; }
        set { _View = value; }
    }

    public ProductUpdater Updater
    {
        get { return _Updater; }
        set { _Updater = value; }
    }

    public ICommand ViewMinimizedCommand
    {
        get
        {
            return new RelayCommand(()=>
            {
                // Needs View to be set, which the constructor does.
                this.View.WindowState = System.Windows.WindowState.Minimized;
            });
        }
    }

    public ICommand CancelButtonCommand
    {
        get
        {
            return new RelayCommand(() =>
            {
                // Ends through the WPF application, while Finish and FinishViewCancel end the
                // process with Environment.Exit.
                System.Windows.Application.Current.Shutdown();
            });
        }
    }

	/// <summary>
	/// Compared with the stage in ChangeProgressBar. Nothing in this class assigns it, so every
	/// stage other than -1 takes the short wait first.
	/// </summary>
	int ProgressMin = -1;
    public InstallerViewModel(IInstallView view)
    {
        View = view;
        // Sets the culture on the current thread, which affects number parsing and formatting on
        // that thread, including the download text in ChangeProgressBar. A name the runtime does
        // not know makes the CultureInfo constructor throw.
        CultureInfo culture = new CultureInfo(LocaleHelper.GetLanguageName());
        System.Threading.Thread.CurrentThread.CurrentCulture = culture;

        LicenseDetector.SetAppTitle(prop["AppTitle"].ToString());
        Version = LicenseDetector.ReadInstalledVersion();
        // Opens the log with the OS name as tag and the language name as message. From here on,
        // AppendLogEntry calls have a file to append to.
        FileLogger.WriteSessionLog(LicenseDetector.GetOsName(), LocaleHelper.GetLanguageName(), "ViewModel");
        FileLogger.AppendLogEntry("ViewModel","END");
    }

    private IEnumerator ExitApplication(bool delayEnabled)
    {
        if (delayEnabled)
        {
            // When delayed, waits 1 s and then 4 s through hub routines (5 s in total) before
            // exiting.
            yield return ProgressHub.GetInstance().StartRoutine(ProgressHub.GetInstance().WaitSeconds(1f));
            yield return ProgressHub.GetInstance().StartRoutine(ProgressHub.GetInstance().WaitSeconds(4f));
        }
        Environment.Exit(0);
    }

    private void Start()
    {
        FileLogger.AppendLogEntry("Start","----------");

        WelcomeViewVisibility = Visibility.Collapsed;
        InstallViewVisibility = Visibility.Visible;
        FinishViewVisibility = Visibility.Collapsed;
        ErrorViewVisibility = Visibility.Collapsed;
        

        // A new updater is made on every Start. Both listeners are attached before StartWorker, so
        // the first progress report and the completion reach OnProgress and OnFinished.
        Updater = new ProductUpdater();
        Updater.AddProgressListener(new ProductUpdater.ProgressChangedHandler(OnProgress));
        Updater.AddCompletedListener(new ProductUpdater.WorkerCompletedHandler(OnFinished));

        Updater.StartWorker();
        FileLogger.AppendLogEntry("Start", StringDecoder.Decode(-1626258542));
    }
        
    private void Finish()
    {
        FileLogger.AppendLogEntry("Finish", "View_FinishClick");
        FileLogger.AppendLogEntry("Finish", StringDecoder.Decode(-1626253757) + UpdateSettings.Get_Result().ToString());


        // Only the two success results can launch the component's program; any other result goes
        // straight to exit.
        if (UpdateSettings.Get_Result() == UpdateSettings.UpdateResult.SUCCESS || UpdateSettings.Get_Result() == UpdateSettings.UpdateResult.SUCCESS_INSTALLED)
        {
            FileLogger.AppendLogEntry("Finish", "Common.RunAfterInstall() "+ View.chkRundefault.IsChecked);


            // IsChecked is a nullable bool, so comparing with true treats an indeterminate (null)
            // state as unchecked.
            if (View.chkRundefault.IsChecked ==true)
            {
                runDefaultApp(UpdateSettings.Get_Component());
            }                
        }
        FileLogger.AppendLogEntry("Finish", StringDecoder.Decode(-1626254922));
        // Exits right after a possible launch. The started process is not waited on.
        Environment.Exit(0);
    }
    private void FinishViewCancel()
    {
        FileLogger.AppendLogEntry(StringDecoder.Decode(-1626254961), StringDecoder.Decode(-1626254880));

        Environment.Exit(0);
    }

    /// <summary>
    /// Maps the component to a base key, a fallback file name and, for two cases, an argument. An
    /// unmatched component leaves exec_dir empty, so nothing is launched.
    /// </summary>
    private void runDefaultApp(UpdateSettings.UpdateComponent component)
    {
        FileLogger.AppendLogEntry("Common.runDefaultApp","Start " + component.ToString());
        string exec_dir = string.Empty;
        string exec_file = string.Empty;
        string exec_argument = string.Empty;

        switch (component)
        {
            case UpdateSettings.UpdateComponent.LGUpdateRecovery:
                exec_dir = LicenseDetector.LGUpdateRecoveryKey;
                exec_file = StringDecoder.Decode(-1626254897);
                exec_argument = StringDecoder.Decode(-1626255064);
                break;
            case UpdateSettings.UpdateComponent.LGUpdate:
                exec_dir = LicenseDetector.LGUpdateKey;
                exec_file = StringDecoder.Decode(-1626255052);
                exec_argument = StringDecoder.Decode(-1626255064);
                break;
            case UpdateSettings.UpdateComponent.LGUpdateCenter:
                exec_dir = LicenseDetector.LGUpdateCenterKey;
                exec_file = StringDecoder.Decode(-1626255096);
                break;
            case UpdateSettings.UpdateComponent.LGDnACenterPlus:
                exec_dir = LicenseDetector.LGDnACenterPlusKey;
                exec_file = StringDecoder.Decode(-1626255074);
                break;
            default:
                break;
        }
        if (exec_dir != string.Empty)
        {
            // Resolves two values from the base key: the directory, and a configured file name
            // that is tried before the fallback name.
            string replaced_exec_dir = PathResolver.ResolvePath(exec_dir + StringDecoder.Decode(-1626251485));
            string configured_exec_file = PathResolver.ResolvePath(exec_dir + StringDecoder.Decode(-1626251476));
            FileLogger.AppendLogEntry("Common.runDefaultApp", "File exists: " + replaced_exec_dir+"\\"+configured_exec_file);
            FileLogger.AppendLogEntry("Common.runDefaultApp", "File exists: " + File.Exists(replaced_exec_dir + @"\" + configured_exec_file));

            // The configured file wins if it exists. Otherwise the fallback name is checked in the
            // same directory, and if neither exists nothing starts.
            if (File.Exists(replaced_exec_dir + @"\" + configured_exec_file))
            {
                Process exec_process = new Process();
                
                exec_process.StartInfo.FileName = replaced_exec_dir + @"\" + configured_exec_file;
                exec_process.StartInfo.Arguments = exec_argument;
                FileLogger.AppendLogEntry("Common.runDefaultApp","ProcessRun");
                exec_process.Start();
            }
            else
            {
                FileLogger.AppendLogEntry("Common.runDefaultApp", "File exists: " + replaced_exec_dir + @"\" + exec_file);
                FileLogger.AppendLogEntry("Common.runDefaultApp", "File exists: " + File.Exists(replaced_exec_dir + @"\" + exec_file));
                if (File.Exists(replaced_exec_dir + @"\" + exec_file))
                {
                    Process exec_process = new Process();
                    
                    exec_process.StartInfo.FileName = replaced_exec_dir + @"\" + exec_file;
                    exec_process.StartInfo.Arguments = exec_argument;
                    FileLogger.AppendLogEntry("Common.runDefaultApp","ProcessRun");
                    exec_process.Start();
                }
            }
        }
    }
    private void OnProgress(object sender, ProgressChangedEventArgs e)
    {
		// An int state is the stage number with no download text. Any other state is treated as
		// stage 3, with its string expected as "current/total" bytes. A null state would throw on
		// ToString.
		if (e.UserState is int)
        {
            ProgressHub.GetInstance().StartRoutine(ChangeProgressBar((int)e.UserState, e.ProgressPercentage, ""));
        }
        else
        {
            ProgressHub.GetInstance().StartRoutine(ChangeProgressBar(3, e.ProgressPercentage, e.UserState.ToString()));
        }
    }

    private void OnFinished(object sender, RunWorkerCompletedEventArgs e)
    {
        // Leaves the welcome and install views, then re-enables closing, which stage 4 progress
        // disables.
        WelcomeViewVisibility = Visibility.Collapsed;
        InstallViewVisibility = Visibility.Collapsed;
        IsEnabled_MainClose = true;

        try
        {
            if (System.IO.Directory.Exists(LicenseDetector.EnsureDataFolder()))
            {
                // The current directory is moved to the Windows folder first, because Windows
                // cannot delete a folder that is the process's current directory. Any delete
                // failure is ignored.
                System.Environment.CurrentDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Windows);
                System.IO.Directory.Delete(LicenseDetector.EnsureDataFolder(), true);
            }
        }
        catch (Exception)
        {

        }

        
        if (UpdateSettings.Get_Result() == UpdateSettings.UpdateResult.SUCCESS || UpdateSettings.Get_Result() == UpdateSettings.UpdateResult.SUCCESS_INSTALLED)
        {
            // UpdateProduct is a struct, so Find returns a default one with a null DisplayName
            // when no product has supported_mcc "VENDOR", and the fallback below covers it.
            String  manufacturer = LicenseDetector.GetUpdateProducts().Find((obj)=>obj.supported_mcc=="VENDOR").DisplayName;
            if(manufacturer==null){
                manufacturer = "Manufacturer"; 
            }

            // The [MANUFACTURER] placeholder in the localized text is replaced with the product
            // name or its fallback.
            View.mSuccesTextBlock.Text = prop["MSG_MAIN_SUCCESS_CONTENT"].ToString().Replace("[MANUFACTURER]", manufacturer);

            switch (UpdateSettings.Get_Result())
            {
                case UpdateSettings.UpdateResult.SUCCESS:
                    View.chkRundefault.Content = prop["Common.runDefaultApp"].ToString().Replace("[MANUFACTURER]", manufacturer);
                    break;
                case UpdateSettings.UpdateResult.SUCCESS_INSTALLED:
                    View.chkRundefault.Content = prop["Common.runDefaultApp"].ToString().Replace("[MANUFACTURER]", manufacturer);
                    // SUCCESS_INSTALLED replaces the success text set above with an installed
                    // message that has no placeholder.
                    View.mSuccesTextBlock.Text = prop["MSG_MAIN_SUCCESS_INSTALLED_CONTENT"].ToString();
                    break;
                default:
                    break;
            }
            FileLogger.AppendLogEntry(StringDecoder.Decode(-1626255223), StringDecoder.Decode(-1626255128) + View.mSuccesTextBlock.Text);
            FinishViewVisibility = Visibility.Visible;
        }
        else
        {

            switch (UpdateSettings.Get_Result())
            {
                // Each known error result picks its own localized message; any other non-success
                // result falls to the generic failure text.
                case UpdateSettings.UpdateResult.ERROR_MANUFACTURER:
                    View.mMainManufacturerError.Text = prop["MSG_MAIN_MANUFACTURER_ERROR"].ToString();
                    break;
                case UpdateSettings.UpdateResult.ERROR_INTERNET:
                    View.mMainManufacturerError.Text = prop["MSG_MAIN_INTERNET_ERROR"].ToString();
                    break;                        
                case UpdateSettings.UpdateResult.ERROR_SUPPORTMODEL:

                    View.mMainManufacturerError.Text = prop["MSG_MAIN_SUPPORT_MODEL_ERROR"].ToString();
                    break;
                case UpdateSettings.UpdateResult.ERROR_NEWVERSION:
                    View.mMainManufacturerError.Text = prop["MSG_MAIN_NEWVERSION_ERROR"].ToString();
                    break;                        
                default:
                    View.mMainManufacturerError.Text = prop["MSG_MAIN_FAIL"].ToString();
                    break;
            }
            FileLogger.AppendLogEntry(StringDecoder.Decode(-1626255223), StringDecoder.Decode(-1626255249) + View.mMainManufacturerError.Text);
            ErrorViewVisibility = Visibility.Visible;
        }
        
    }




    /// <summary>
    /// Coroutine run on ProgressHub. If the stage differs from ProgressMin it waits 0.01 s first,
    /// then updates the text and bar. Stages below 4 are shown as downloading; 4 and above as
    /// updating.
    /// </summary>
    private IEnumerator ChangeProgressBar(int stage, int progressPercentage, String downloadText)
    {
        // display progressbar                
        
		if(ProgressMin != stage)
			yield return ProgressHub.GetInstance().StartRoutine(ProgressHub.GetInstance().WaitSeconds(0.01f));
		
		if (stage < 4)
		{
			ProgressBarText = prop["MSG_MAIN_PROGRESS_DOWNLOADING"];
			string[] messages = downloadText.Split('/');
			double cur, max;
			// Needs exactly two '/'-separated numbers, parsed with the current culture. Empty text
			// from an int stage splits into one part, so DownloadMsg stays unchanged. For example,
			// "1536/3145728" gives "1.50KB / " and "3.00MB / " for the decoded format.
			if (messages.Length == 2 && double.TryParse(messages[0], out cur) && double.TryParse(messages[1], out max))
			{
				DownloadMsg = String.Format(StringDecoder.Decode(-1626253243), ConvertBytesToString(cur, 2), ConvertBytesToString(max, 2));
			}
		}
		else
		{
			ProgressBarText = prop["MSG_MAIN_PROGRESS_MESSAGE_UPDATING"];
			// From the updating stage on, cancel is hidden and closing is disabled until
			// OnFinished turns closing back on.
			CancelBtnVisibility = Visibility.Hidden;
			IsEnabled_MainClose = false;
			DownloadMsg = "";
		}
		// The bar value is set last, after the text, on every call.
		ProgressBarValue = progressPercentage;
    }

    private String ConvertBytesToString(double size, int stage)
    {
        const int NONE = 0;
        int UNIT = NONE;
        double tmpSize = size;
        String strPrint = "B";
        // Divides by 1024 while the value is strictly greater than 1024, so exactly 1024 stays
        // "1024B / " while 1536 becomes 1.5 with unit KB.
        while (tmpSize > 1024)
        {
            tmpSize /= 1024;
            UNIT++;
        }
        if (UNIT == 1)
        {
            strPrint = "KB";
        }
        else if (UNIT == 2)
        {
            strPrint = "MB";
        }
        else if (UNIT == 3)
        {
            strPrint = "GB";
        }
        else if (UNIT == 4)
        {
            strPrint = "TB";
        }

        String result;

        if (UNIT != NONE)
        {
            if (stage == 1)
            {
                // "F" uses the culture's default decimal count, for example "1.50KB / ".
                result = String.Format("{0:F}{1:S} / ", tmpSize, strPrint);
            }
            else if (stage == 2)
            {
                result = String.Format("{0:F}{1:S} / ", tmpSize, strPrint);
            }
            else if (stage == 3)
            {
                result = String.Format("{0:F}{1:S} / ", tmpSize, strPrint);
            }
            else
            {
                // Rounds to a whole number with Convert.ToInt32, which rounds halves to even, so
                // 2.5 becomes 2.
                result = String.Format("{0:d}{1:S} / ", Convert.ToInt32(tmpSize), strPrint);
            }

        }
        else
        {
            // Values of 1024 or less print as whole bytes, for example 500 gives "500B / ".
            result = String.Format("{0:d}{1:S} / ", Convert.ToInt32(tmpSize), strPrint);
        }
        return result;
    }
}

/*
 * Sets up an AutoCAD add-in when the host loads it: it picks localized strings by the product
 * LCID, loads a native ARX module from the add-in's own folder, and adds a ribbon button that runs
 * the ATST command. Initialize fills the string map first, because the help file name and message
 * texts are read from it. It then builds the ribbon at once if the palette set already exists.
 * Otherwise it defers to RibbonPaletteSetCreated, WorkspaceLoaded and the first DocumentCreated
 * event. InitializeRibbon can be reached from several of these paths, so it checks for an existing
 * panel or tab before adding one.
 */
namespace GaltaVik
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics;
    using System.IO;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using Autodesk.AutoCAD.ApplicationServices;
    using Autodesk.AutoCAD.Ribbon;
    using Autodesk.AutoCAD.Runtime;
    using Autodesk.Windows;
    using System.Windows.Input; //==> ICommand

    /// <summary>
    /// AutoCAD calls Initialize when the assembly loads and Terminate when the application shuts
    /// down, because the class implements IExtensionApplication.
    /// </summary>
    public class UniversalLoader: IExtensionApplication
    {
        /*m_StringMap - Suitable for multilingualism*/
        private Dictionary<int, string> m_StringMap = null;
        private string  m_RootPath = string.Empty;
        private string  m_ArxModulePath = string.Empty;
        private const string m_AppBaseName = "AreaTester";
        /// <summary>
        /// Static and set only once the palette set is reachable; GetRibbonTab and InitializeRibbon
        /// dereference it, so they rely on IsPalleteCreated being true.
        /// </summary>
        private static RibbonControl CurrentRibbon;     // Autodesk.Windows.RibbonControl CurrentRibbon; //Instance By GetAutodeskRibbon
        private const string TabName = m_AppBaseName;
        private const string TabId = "ATST_TAB_ID";                                
        /// <summary>
        /// Looked up by FindPanel so that repeated InitializeRibbon calls add the panel only once.
        /// </summary>
        private const string PanelId = "ID_VALLEVEX_ATST";
        private const string Btn1Id = "ATST_BTN_ID1";
        /// <summary>
        /// True once CurrentRibbon has been captured; InitializeRibbon does nothing while it is
        /// false.
        /// </summary>
        private bool IsPalleteCreated ;
        /// <summary>
        /// Set in Initialize and read by CreateRibbonPanel to build the tooltip help Uri.
        /// </summary>
        public static string HelpFilePath;
        private static string TotalBoundaryHelpFileName;

        [DllImport("kernel32", SetLastError = true)]
        public static extern IntPtr LoadLibrary(string libraryName);

        /// <summary>
        /// //kernel32.dll GetProcAddress
        /// </summary>
        /// <param name="hModule"></param>
        /// <param name="procedureName"></param>
        /// <returns></returns>
        [DllImport("kernel32", SetLastError = true, CharSet = CharSet.Ansi)]
        public static extern IntPtr GetProcAddress(IntPtr hModule, string procedureName);

        /// <summary>
        /// CHECKS IF OS IS 64 BIT
        /// </summary>
        /// <returns>RETURNS TRUE OR FALSE</returns>
        public static bool IsOS64Bit()
        {
            // A 64-bit process returns true directly. A 32-bit process returns true only under
            // WOW64. For example, IntPtr.Size 4 on 64-bit Windows gives true, so the result
            // describes the OS rather than the process.
            if (IntPtr.Size == 8 ||
                (IntPtr.Size == 4 && Is32BitProcessOn64BitProcessor()))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Gets the i is wow64 process delegate.
        /// </summary>
        /// <returns>IsWow64ProcessDelegate.</returns>
        private static IsWow64ProcessDelegate GetIsWow64ProcessDelegate()
        {
            // IsWow64Process is resolved at run time, so a missing export yields null instead of
            // an entry point failure.
            IntPtr handle = LoadLibrary("kernel32");

            if (handle != IntPtr.Zero)
            {
                IntPtr fnPtr = GetProcAddress(handle, "IsWow64Process");

                if (fnPtr != IntPtr.Zero)
                {
                    return (IsWow64ProcessDelegate)Marshal.GetDelegateForFunctionPointer(fnPtr, typeof(IsWow64ProcessDelegate));
                }
            }

            return null;
        }

        /// <summary>
        /// Determines whether [is32 bit process on64 bit processor].
        /// </summary>
        /// <returns><c>true</c> if [is32 bit process on64 bit processor]; otherwise, <c>false</c>.</returns>
        private static bool Is32BitProcessOn64BitProcessor()
        {
            IsWow64ProcessDelegate fnDelegate = GetIsWow64ProcessDelegate();

            // With no function available, the process is treated as not running under WOW64.
            if (fnDelegate == null)
            {
                return false;
            }

            bool isWow64;
            bool retVal = fnDelegate.Invoke(Process.GetCurrentProcess().Handle, out isWow64);

            // If the native call fails, its out value is not used and false is returned.
            if (retVal == false)
            {
                return false;
            }

            return isWow64;
        }


        /// <summary>
        /// Gets string by index from Map. If its yet not contains in Dictionary it retunns ""
        /// </summary>
        /// <param name="InpuIndex"></param>
        /// <returns></returns>
        private string GetString(int InpuIndex)
        {
            // An unknown index gives an empty string rather than throwing.
            if (m_StringMap.TryGetValue(InpuIndex, out string tRezString) == false)
            {
                tRezString = "";
            }

            return tRezString;
        }//End_of_method

        /// <summary>
        /// Gets the folder of the executing module
        /// </summary>
        /// <returns></returns>
        private string GetModulePath()
        {
            string tFullName = 
                System.Reflection.Assembly.GetExecutingAssembly().
                GetModules()[0].FullyQualifiedName;
            // Scans backwards to the last backslash and cuts there, so C:\Apps\AT\Loader.dll
            // becomes C:\Apps\AT. With no backslash after index 0, the full name is returned
            // unchanged.
            for (int i = tFullName.Length - 1; i > 0; i--)
                if (tFullName[i] == '\\')
                {
                    tFullName = tFullName.Substring(0, i);
                    break;
                }
            return tFullName;
        } //End_of_method

        #region IExtensionApplication Members

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public void Initialize()
        {
            /*For multi languages*/
            int lcid = Autodesk.AutoCAD.Runtime.SystemObjects.DynamicLinker.ProductLcid;
            m_StringMap = new Dictionary<int, string>();
            // 1049 selects Russian; every other LCID falls through to English.
            if (lcid == 1049) // RusLanguage - 1049
            {
                m_StringMap.Add(0, $"{m_AppBaseName}-RU.chm");
                m_StringMap.Add(5, $"{m_AppBaseName} Сообщение");
                m_StringMap.Add(10, "Файл: \"%s1\" не найден.");

                m_StringMap.Add(15, m_AppBaseName +
                    " - Быстрое и удобное приложение для " +
                    "расчета и маркировки замкнутых площадей на чертежах любой степни сложности.");
            }
            else // m_English by Default
            {
                m_StringMap.Add(0, $"{m_AppBaseName}-EN.chm");
                m_StringMap.Add(5, $"{m_AppBaseName} Message");
                m_StringMap.Add(10, "File: \"%s1\" is not found.");
                
                m_StringMap.Add(15, m_AppBaseName +
                    " - A fast and convenient application" +
                    " to calculate and mark enclosed areas of complex drawings.");
            }//End_of_if

            // Set help file name.
            TotalBoundaryHelpFileName = GetString(0);

            string arch = "86";
            if (IsOS64Bit())
                arch = "64";
            
            //Set arx full path
            m_RootPath = GetModulePath();
            // For example, Version.Major 24 on a 64-bit OS gives <folder>\AreaTester24X64.arx.
            m_ArxModulePath = $@"{m_RootPath}\{m_AppBaseName}{Autodesk.AutoCAD.ApplicationServices.Core.Application.Version.Major}X{arch}.arx";
            HelpFilePath = $@"{m_RootPath}\{TotalBoundaryHelpFileName}";

            // A missing module only shows a message with the path put in place of %s1.
            // Initialization continues and the ribbon is still built.
            if (File.Exists(m_ArxModulePath))
                Autodesk.AutoCAD.Runtime.
                    SystemObjects.DynamicLinker.LoadModule(m_ArxModulePath, false, false);
            else
                System.Windows.MessageBox.Show(
                    this.GetString(10).Replace("%s1", m_ArxModulePath),
                    GetString(5),
                    System.Windows.MessageBoxButton.OK,
                    System.Windows.MessageBoxImage.Exclamation);

            // Covers the case where the ribbon becomes available only with the first document; see
            // onDocumentCreated.
            if (Application.DocumentManager != null)
            {
                Application.DocumentManager.DocumentCreated +=
                    new DocumentCollectionEventHandler(onDocumentCreated);
            }

            // Any exception here, such as the palette set not existing yet, switches to the
            // deferred path through RibbonPaletteSetCreated.
            try
            {
                CurrentRibbon = RibbonServices.RibbonPaletteSet.RibbonControl;
                // Each workspace load calls InitializeRibbon again; the duplicate checks there
                // keep a single panel or tab.
                RibbonServices.RibbonPaletteSet.WorkspaceLoaded += RibbonLoaded;
                IsPalleteCreated = true;
                InitializeRibbon();
            }
            catch (System.Exception)
            {
                RibbonServices.RibbonPaletteSetCreated += onPalletCreated;
                IsPalleteCreated = false;
            }

        } //End_of_method

        /// <summary>
        /// Сlean up
        /// </summary>
        public void Terminate()
        {
        } //End_of_method

        /// <summary>
        /// Create On Document-1
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void onDocumentCreated(object sender, DocumentCollectionEventArgs e)
        {
            // Acts only while at most one document is open, so later drawings do not re-run the
            // ribbon setup.
            if (Application.DocumentManager.Count <= 1)
            {
                InitializeRibbon();
            }
        } //End_of_method

        /// <summary>
        /// Create On Upload-Event-2
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void RibbonLoaded(object sender, EventArgs e)
        {
            InitializeRibbon();
        } //End_of_method

        /// <summary>
        /// Create On Pallet-Created-3
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void onPalletCreated(object sender, EventArgs e)
        {
            // Subscribes only if Initialize did not, which avoids a second WorkspaceLoaded
            // handler. The ribbon itself is added by the next WorkspaceLoaded or document event,
            // not here.
            if (!IsPalleteCreated)
            {
                CurrentRibbon = RibbonServices.RibbonPaletteSet.RibbonControl;
                RibbonServices.RibbonPaletteSet.WorkspaceLoaded += RibbonLoaded;
            }

            IsPalleteCreated = true;
        } //End_of_method


        #endregion

        /*===============================================================*/
        // 
        // Ribbon Initialization
        /*===============================================================*/
        /// <summary>
        /// Инициализация
        /// </summary>
        public void InitializeRibbon()
        {
            if (IsPalleteCreated)
            {
                // The panel goes on the tab whose alias is ID_ADDINSTAB when one exists; otherwise
                // a separate tab is created.
                RibbonTab rbnTabExist = GetRibbonTab("ID_ADDINSTAB");

                if (rbnTabExist != null) //exit if current ribbon Pallet has doublication
                {
                    // FindPanel by PanelId keeps the panel from being added twice.
                    if (CurrentRibbon.FindPanel(PanelId, false) == null)
                        rbnTabExist.Panels.Add(CreateRibbonPanel());
                }
                else //exit if current ribbon Tab has doublication
                {
                    // The own tab is created only if no tab with TabId exists yet.
                    if (CurrentRibbon.FindTab(TabId) == null)
                    {
                        RibbonTab rt = new()
                        {
                            Title = TabName,
                            Id = TabId
                        };
                        rt.Panels.Add(CreateRibbonPanel());
                        // Left inactive so the user's currently selected tab stays in front.
                        rt.IsActive = false;
                        CurrentRibbon.Tabs.Add(rt);
                    }
                }//end_of_if
            }
        } //End_of_method

        /// <summary>
        /// Находит вкладку по маске имени
        /// </summary>
        /// <param name="Alias">Имя вкладки или частичное имя в случае регулярного выражения</param>
        /// <returns>Искомая вкладка</returns>
        private RibbonTab GetRibbonTab(string Alias)
        {
            foreach (RibbonTab tb in CurrentRibbon.Tabs)
            {
                // Tabs with an empty Name are skipped. Aliases are compared case-insensitively
                // through ToUpper on both sides, and the first match wins; null means no tab
                // carries the alias.
                if (tb.Name != string.Empty)
                {
                    Collection<string> tbA = tb.GetAlias();
                    if (tbA != null)
                    {
                        foreach (string tID in tbA)
                        {
                            if (tID.ToUpper() == Alias.ToUpper())
                            {
                                return tb;
                            }
                        }
                    }
                }
            }

            return null;
        } //End_of_method

        /// <summary>
        /// Создает палитру лент
        /// </summary>
        /// <returns></returns>
        private RibbonPanel CreateRibbonPanel()
        {
            RibbonPanelSource rps = new()
            {
                Title = TabName
            };

            RibbonPanel rp = new()
            {
                Source = rps
            };

            rps.Id = PanelId; //"ID_VALLEVEX_ATST"

            // HelpFilePath must already be set and absolute, because the Uri constructor rejects
            // relative paths.
            Uri HlpFile = new Uri(HelpFilePath);

            // The ribbon button shows both text and image in large vertical layout. Clicks go to a
            // RibbonCommandHandler that recognizes it by Btn1Id.
            RibbonButton rb1 = new()
            {
                Id = Btn1Id,
                Text = TabName,
                ShowText = true, //TextPosition
                ShowImage = true, //TextPosition
                Image = Images.getBitmap(Properties.Resources.Atst16X16),
                LargeImage = Images.getBitmap(Properties.Resources.Atst32X32),
                Orientation = System.Windows.Controls.Orientation.Vertical,
                Size = RibbonItemSize.Large,
                CommandHandler = new RibbonCommandHandler(),
                ToolTip = new RibbonToolTip()
                {
                    Title = TabName,
                    Command = "ATST",
                    Content = GetString(15),
                    HelpSource = HlpFile,
                    HelpTopic = "help_index"
                },

            };
            rps.Items.Add(rb1);

            return rp;
        } //End_of_method

        /*===============================================================*/
        // Обработчик
        /*===============================================================*/
        /// <summary>
        /// Обработчик ленточных кнопок.
        /// </summary>
        public class RibbonCommandHandler : ICommand
        {
            public bool CanExecute(object parameter)
            {
                return true;
            }

            public event EventHandler CanExecuteChanged;

            /// <summary>
            /// The parameter is the clicked ribbon item; only the button with Btn1Id starts the
            /// command.
            /// </summary>
            public void Execute(object parameter)
            {
                Document doc = Application.DocumentManager.MdiActiveDocument;
                if (parameter is RibbonButton button && button.Id == Btn1Id)
                {
                    // The trailing space acts as Enter, and the underscore asks for the
                    // non-localized command name. The arguments activate the document, do not wrap
                    // up an inactive one, and echo the command.
                    doc.SendStringToExecute("_ATST ", true, false, true);
                }
            }
        } //End of Handler class

        /// <summary>
        /// ImageClass
        /// </summary>
        public class Images
        {
            public static System.Windows.Media.Imaging.BitmapImage getBitmap(System.Drawing.Bitmap image)
            {
                // The bitmap is encoded as PNG into memory, and BitmapImage decodes it from that
                // stream.
                MemoryStream memoryStream = new MemoryStream();
                image.Save(memoryStream, System.Drawing.Imaging.ImageFormat.Png);

                System.Windows.Media.Imaging.BitmapImage bitmapImage = new System.Windows.Media.Imaging.BitmapImage();
                bitmapImage.BeginInit();
                bitmapImage.StreamSource = memoryStream;
                bitmapImage.EndInit();

                return bitmapImage;
            }
        } //End of Images

        /// <summary>
        /// Matches IsWow64Process: a process handle in and a BOOL out, with the return value
        /// reporting whether the call succeeded.
        /// </summary>
        private delegate bool IsWow64ProcessDelegate([In] IntPtr handle, [Out] out bool isWow64Process);

    }//End_of_UniversalLoader.AutodeskFormExt.Ribbon.Init.cs
}//End_of_Namespaces

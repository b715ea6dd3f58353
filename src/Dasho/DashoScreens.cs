/*
 * Hosts a swipeable dashboard that keeps two parallel lists of screens, one for landscape and one
 * for portrait, and shows the entry at the shared ScreenIndex for the current orientation. At
 * startup it loads themes and then the screen layout from Android shared preferences, parsing the
 * stored XML on a background thread. A static progress dialog reports the loading progress and any
 * error. Any screen's add, save or delete request comes back here, where both lists are changed at
 * the same index so they stay the same length. Horizontal flings move ScreenIndex forward or back
 * with wrap-around, and each change is saved back as XML.
 */
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Views;
using Android.Widget;
using Dasho;
using Dasho.Common;
using Java.Lang;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using static Android.Content.Res.Resources;
using Orientation = Android.Content.Res.Orientation;

namespace Dasho
{
    /// <summary>
    /// The layout is a single child view: SetScreen removes whatever is shown and adds the screen
    /// for the current orientation and index. Both lists are read at the same ScreenIndex, so each
    /// operation here adds or removes at matching positions in both.
    /// </summary>
    class DashoScreens : FrameLayout, GestureDetector.IOnGestureListener
    {
        public Context Context { get; set; }
        /// <summary>
        /// Set in Init, giving static callers a route to the live instance; it stays null until
        /// Init runs.
        /// </summary>
        public static DashoScreens Main;
        public Orientation Orientation { get; set; }
        public int ScreenIndex { get; set; }
        private GestureDetector gestureDetector;

        public DashoMainSettings MainSettings;
        public List<DashoScreen> LandscapeScreens { get; set; } = new List<DashoScreen>();
        public List<DashoScreen> PortraitScreens { get; set; } = new List<DashoScreen>();

        public DashoScreens(Context context) : base(context)
        {


            // Static and shared by every instance; it is created only when empty, so a screen type
            // already read from XML by LoadXml is kept.
            if (DashoScreen.ScreenTypePojo == null)
            {
                DashoScreen.ScreenTypePojo = new DashoItemTypes.DashoTypePojo(DashoItemTypes.DashoScreenType.TYPE_INDEX, "Screen", null);
            }
            Context = context;

        }
        /// <summary>
        /// One dialog is shared by every load and save step; each ShowLoading call replaces it. The
        /// increase methods act on whichever dialog is current, so ShowLoading must have run before
        /// them.
        /// </summary>
        public static ProgressDialog LoadingDialog;
        public void ShowLoading(int max, string message)
        {
            // Callers run this from Task.Run, so the dialog is created on the UI thread. Runnables
            // posted from a background thread run in order, so increments queued afterwards see
            // this new dialog.
            DashoActivity.act.RunOnUiThread(() =>
            {
                LoadingDialog = new ProgressDialog(Context);
                LoadingDialog.SetProgressStyle(ProgressDialogStyle.Horizontal);
                LoadingDialog.SetMessage(message);
                LoadingDialog.Max = max;
                LoadingDialog.SetCancelable(false);
                LoadingDialog.Show();
            });
        }

        public static void IncreaseLoadingProgeress(int i)
        {
            DashoActivity.act.RunOnUiThread(() =>
            {
                LoadingDialog.IncrementProgressBy(i);
            });
        }

        /// <summary>
        /// Already on the UI thread, the inner RunOnUiThread runs at once, so the Progress check
        /// sees the new value. For example, ShowLoading(5, ...) followed by five calls with 1
        /// reaches 5 == 5 and dismisses. A call with 0 on a dialog whose Max is 0 also dismisses
        /// it.
        /// </summary>
        public static void IncreaseLoadingProgeressAndClose(int i)
        {

            DashoActivity.act.RunOnUiThread(() =>
            {
                IncreaseLoadingProgeress(i);
                if (LoadingDialog.Progress == LoadingDialog.Max)
                {
                    LoadingDialog.Dismiss();
                }
            });
        }

        /// <summary>
        /// This string is only ever appended to here, so messages from successive failures pile up
        /// in the dialog text.
        /// </summary>
        static string loadingErrors = "";
        public static void SetLoadingErrorMessage(System.Exception ex)
        {
            DashoActivity.act.RunOnUiThread(() =>
            {
                // Keeps the first stack frame that has a source file name and writes it as class
                // name plus line, for example "DashoScreens(203)", followed by the exception
                // message. The dialog is not dismissed and cannot be cancelled, so the error stays
                // on screen.
                var frames = new StackTrace(ex, true).GetFrames()
                                              .Select(frame => new
                                              {
                                                  FileName = frame.GetFileName(),
                                                  LineNumber = frame.GetFileLineNumber(),
                                                  ColumnNumber = frame.GetFileColumnNumber(),
                                                  Method = frame.GetMethod(),
                                                  Class = frame.GetMethod().DeclaringType,
                                              }).ToList();
                if (frames.Count > 0)
                {
                    foreach (var frame in frames)
                        if (!string.IsNullOrEmpty(frame.FileName))
                        {
                            loadingErrors += frame.Class + "(" + frame.LineNumber.ToString() + ")\n";
                            break;
                        }
                }
                loadingErrors += ex.Message;
                LoadingDialog.SetMessage(loadingErrors);
            });
        }

        /// <summary>
        /// Entry 0 is a "Custom Theme" placeholder with empty XML; SaveThemesToStorage skips it by
        /// name.
        /// </summary>
        public static List<DashoTheme> Themes { get; set; } = new List<DashoTheme>();
        /// <summary>
        /// The order matters: settings, the gesture detector and Orientation are set before any
        /// screen is shown. Screens are read from preferences only when LoadThemesFromStorage
        /// returns false, which means themes were already stored. On a first run that branch is
        /// skipped. Being async void, errors here are not visible to the caller.
        /// </summary>
        public async void Init()
        {
            Themes.Add(new DashoTheme("Custom Theme", ""));

            Main = this;

            MainSettings = new DashoMainSettings(Context);
            MainSettings.LoadSettings();

            gestureDetector = new GestureDetector(Context, this);

            Orientation = Context.Resources.Configuration.Orientation;
            if (!await LoadThemesFromStorage())
            {
                // When no layout is stored under "Screens", a single new screen pair is created
                // through AddScreen(0).
                var xml = DashoActivity.act.GetSharedPreferences("MDashScreens", FileCreationMode.Private).GetString("Screens", "");

                if (xml == "")
                    AddScreen(0);
                else
                    await LoadXml(xml);
            }
        }

        /// <summary>
        /// Removes index 0 until the landscape list is empty. deleteScreen drops the same index
        /// from both lists, so the portrait list must have at least as many entries. It then loads
        /// the layout the same way Init does.
        /// </summary>
        public async Task RemoaveAllAndLoadXml(string xml)
        {
            while (LandscapeScreens.Count > 0)
                deleteScreen(0);
            if (xml == "")
                AddScreen(0);
            else
                await LoadXml (xml);

        }

        /// <summary>
        /// Reads the format written by GetXml: an optional Images element, then ItemTypes,
        /// LandscapeScreens and PortraitScreens under the root. Everything runs inside Task.Run, so
        /// UI work is posted through ShowLoading and SetScreen.
        /// </summary>
        public async Task LoadXml(string xml)
        {
            await Task.Run(() =>
            {
                try
                {
                    // Set back to true only at the end of the success path; the catch block leaves
                    // it unchanged.
                    DashoItemTypes.DashoTypeFactory.AddProps = false;
                    XmlDocument document = new XmlDocument();
                    document.LoadXml(xml);
                    // Each child must carry Url and Data attributes. The images are written to
                    // storage before any screen is built.
                    var imagesNode = document.GetElementsByTagName("Images");
                    if(imagesNode.Count > 0)
                    {
                        //get images data from station
                        //and save them locally on the storage
                        foreach (XmlElement item in imagesNode[0].ChildNodes)
                            RoundedImageView.SaveImageStringToStorage(item.Attributes["Url"].Value, item.Attributes["Data"].Value);
                    }

                    // When present, this replaces DashoBase.DashoTypes entirely. The entry whose
                    // Index equals the screen type index becomes ScreenTypePojo instead of joining
                    // the list, which mirrors GetXml writing that entry first.
                    var definedTypesNode = document.GetElementsByTagName("ItemTypes");
                    if (definedTypesNode.Count > 0)
                    {
                        XmlNode itemTypes = definedTypesNode[0];
                        DashoBase.DashoTypes.Clear();
                        foreach (XmlElement item in itemTypes.ChildNodes)
                        {
                            DashoItemTypes.DashoTypePojo node = new DashoItemTypes.DashoTypePojo().LoadXml(item);
                            if (node.Index != DashoItemTypes.DashoScreenType.TYPE_INDEX)
                                DashoBase.DashoTypes.Add(node);
                            else
                                DashoScreen.ScreenTypePojo = node;
                        }
                    }

                    // Counts every DashoItem and DashoScreen descendant in both sections and uses
                    // the total as the dialog's Max. For example, two landscape screens holding
                    // three items each give 2 + 6 = 8. loadLandscapeScreen and loadPortraitScreen
                    // each add 1, and the dialog closes only when progress reaches this total.
                    var nodesCount = 0;
                    var landscapeNode = document.GetElementsByTagName("LandscapeScreens");
                    if (landscapeNode.Count > 0)
                    {
                        nodesCount += ((XmlElement)landscapeNode[0]).GetElementsByTagName("DashoItem").Count;
                        nodesCount += ((XmlElement)landscapeNode[0]).GetElementsByTagName("DashoScreen").Count;
                    }
                    var portraitNode = document.GetElementsByTagName("PortraitScreens");
                    if (portraitNode.Count > 0)
                    {
                        nodesCount += ((XmlElement)portraitNode[0]).GetElementsByTagName("DashoItem").Count;
                        nodesCount += ((XmlElement)portraitNode[0]).GetElementsByTagName("DashoScreen").Count;
                    }

                    ShowLoading(nodesCount, Context.Resources.GetString(Resource.String.Loading));
                    List<XmlElement> landscapeScreensNodes = new List<XmlElement>();
                    List<XmlElement> protraitScreensNodes = new List<XmlElement>();
                    // The first child of each section is loaded before the rest, so the first
                    // landscape and first portrait screens exist before the remaining ones. Every
                    // child is cast to XmlElement in the foreach, so the section must contain only
                    // elements.
                    if (landscapeNode.Count > 0)
                    {
                        XmlNode screens = landscapeNode[0];
                        if (screens.HasChildNodes)
                        {
                            //load welcome screen
                            XmlElement item = screens.ChildNodes[0] as XmlElement;
                            loadLandscapeScreen(item);
                            //add rest to a list then load
                            var firstNodeSkiped = true;
                            foreach (XmlElement screenNode in screens.ChildNodes)
                                if (firstNodeSkiped)
                                    firstNodeSkiped = false;
                                else
                                    landscapeScreensNodes.Add(screenNode);
                        }
                    }
                    if (portraitNode.Count > 0)
                    {
                        XmlNode screens = portraitNode[0];
                        if (screens.HasChildNodes)
                        {
                            //load welcome screen
                            XmlElement item = screens.ChildNodes[0] as XmlElement;
                            loadPortraitScreen(item);
                            //add rest to a list then load
                            var firstNodeSkiped = true;
                            foreach (XmlElement screenNode in screens.ChildNodes)
                                if (firstNodeSkiped)
                                    firstNodeSkiped = false;
                                else
                                    protraitScreensNodes.Add(screenNode);
                        }
                    }

                    // The loaded lists are shown starting from the first screen.
                    ScreenIndex = 0;
                    foreach (XmlElement item in landscapeScreensNodes)
                    {
                        loadLandscapeScreen(item);
                    }

                    foreach (XmlElement item in protraitScreensNodes)
                    {
                        loadPortraitScreen(item);
                    }

                    SetScreen();

                    DashoItemTypes.DashoTypeFactory.AddProps = true;
                }
                catch (System.Exception ex)
                {
                    SetLoadingErrorMessage(ex);
                }
            });
        }

        private void loadLandscapeScreen(XmlElement item)
        {
            // The second argument is false only for the first screen added to this list.
            DashoScreen dashoScreen = new DashoScreen(Context, LandscapeScreens.Count > 0);
            dashoScreen.SelectedDashoType = DashoItemTypes.DashoScreenType.TYPE_INDEX;
            // Properties are added before LoadXmlElement, so the XML values are applied onto an
            // initialised type.
            dashoScreen.DashoType.AddProps();
            // Subscribing routes this screen's add, save and delete requests back to this class.
            dashoScreen.AddScreen += Dasho_AddScreen;
            dashoScreen.Save += Dasho_Save;
            dashoScreen.DeleteScreen += Dasho_DeleteScreen;
            dashoScreen.LoadXmlElement(item);
            LandscapeScreens.Add(dashoScreen);

            IncreaseLoadingProgeressAndClose(1);

        }

        private void loadPortraitScreen(XmlElement item)
        {
            // Same steps as loadLandscapeScreen, applied to the portrait list.
            DashoScreen dashoScreen = new DashoScreen(Context, PortraitScreens.Count > 0);
            dashoScreen.SelectedDashoType = DashoItemTypes.DashoScreenType.TYPE_INDEX;
            dashoScreen.DashoType.AddProps();
            dashoScreen.AddScreen += Dasho_AddScreen;
            dashoScreen.Save += Dasho_Save;
            dashoScreen.DeleteScreen += Dasho_DeleteScreen;
            dashoScreen.LoadXmlElement(item);
            PortraitScreens.Add(dashoScreen);

            IncreaseLoadingProgeressAndClose(1);

        }

        /// <summary>
        /// Returns true when no themes were stored, meaning a first run. The result is taken from
        /// the string read before the task, so it still reflects that state after the defaults are
        /// saved. A stored but empty Themes element opens a dialog with Max 0, which the call with
        /// 0 then closes.
        /// </summary>
        public async Task<bool> LoadThemesFromStorage()
        {
            ISharedPreferences pref = DashoActivity.act.GetSharedPreferences("MDashThemes", FileCreationMode.Private);
            var themesXml = pref.GetString("Themes", "");

            await Task.Run(async () =>
            {
                try
                {
                    if (themesXml != "")
                    {
                        XmlDocument document = new XmlDocument();
                        document.LoadXml(themesXml);
                        var nodes = document.GetElementsByTagName("Themes");
                        if (nodes.Count > 0)
                        {
                            ShowLoading(nodes[0].ChildNodes.Count, Context.Resources.GetString(Resource.String.Loading));
                            // Clearing and re-adding the placeholder keeps it at index 0 without
                            // duplicating the one added in Init.
                            Themes.Clear();
                            Themes.Add(new DashoTheme("Custom Theme", ""));

                            foreach (XmlElement item in nodes[0].ChildNodes)
                            {
                                Themes.Add(new DashoTheme().LoadXml(item));
                                IncreaseLoadingProgeressAndClose(1);
                            }
                            if (nodes[0].ChildNodes.Count == 0)
                                IncreaseLoadingProgeressAndClose(0);
                        }
                    }
                    else
                    {
                        //load default themes from code
                        ShowLoading(5, Context.Resources.GetString(Resource.String.Loading));

                        new Themes.Theme0();
                        IncreaseLoadingProgeressAndClose(1);
                        new Themes.Theme1();
                        IncreaseLoadingProgeressAndClose(1);
                        new Themes.Theme2();
                        IncreaseLoadingProgeressAndClose(1);
                        new Themes.Theme3();
                        IncreaseLoadingProgeressAndClose(1);
                        new Themes.Theme4();
                        IncreaseLoadingProgeressAndClose(1);

                        SaveThemesToStorage();

                        // Index 1 skips the placeholder at index 0.
                        DashoMainSettings.SelectedThemeIndex = 1;
                        await DashoMainSettings.UpdateTheme();

                    }
                }
                catch (System.Exception ex)
                {
                    SetLoadingErrorMessage(ex);
                }


            });

            return themesXml == "";
        }

        /// <summary>
        /// Each theme is stored under its own guid key in the same preferences file, separate from
        /// the "Themes" key.
        /// </summary>
        public static void AddThemeToStorage(string guid, string xml)
        {
            ISharedPreferences pref = DashoActivity.act.GetSharedPreferences("MDashThemes", FileCreationMode.Private);
            ISharedPreferencesEditor editor = pref.Edit();
            editor.PutString(guid, xml);
            editor.Apply();
        }

        /// <summary>
        /// The key is overwritten with an empty string, not removed.
        /// </summary>
        public static void RemoveThemeFromStorage(string guid)
        {
            ISharedPreferences pref = DashoActivity.act.GetSharedPreferences("MDashThemes", FileCreationMode.Private);
            ISharedPreferencesEditor editor = pref.Edit();
            editor.PutString(guid, "");
            editor.Apply();
        }

        /// <summary>
        /// Writes every theme except the placeholder into one Themes element. Progress is
        /// incremented for the skipped entry too, so the count matches Themes.Count and the dialog
        /// closes. Any theme named "Custom Theme" is left out.
        /// </summary>
        public void SaveThemesToStorage()
        {
            ISharedPreferences pref = DashoActivity.act.GetSharedPreferences("MDashThemes", FileCreationMode.Private);
            ISharedPreferencesEditor editor = pref.Edit();
            XmlDocument document = new XmlDocument();
            XmlElement themes = document.CreateElement("Themes");
            ShowLoading(Themes.Count, Context.Resources.GetString(Resource.String.SavingThemes));
            foreach (DashoTheme item in Themes)
            {
                if (item.Name == "Custom Theme")
                {
                    IncreaseLoadingProgeressAndClose(1);
                    continue;
                }
                themes.AppendChild(item.GetXmlElement(document));
                IncreaseLoadingProgeressAndClose(1);
            }
            editor.PutString("Themes", themes.OuterXml);
            editor.Apply();
        }

        /// <summary>
        /// The screen argument is not used: the whole layout of both lists is saved under
        /// "Screens", the key Init reads.
        /// </summary>
        public void Dasho_Save(DashoScreen screen)
        {
            ISharedPreferencesEditor editor = DashoActivity.act.GetSharedPreferences("MDashScreens", FileCreationMode.Private).Edit();

            var xml = GetXml();

            editor.PutString("Screens", xml);
            editor.Apply();
            DashoActivity.act.RunOnUiThread(() =>
            {
                Toast.MakeText(DashoActivity.act, "New layout saved", ToastLength.Long).Show();
            });
        }

     
        /// <summary>
        /// Builds the XML that LoadXml reads. The root is MDashTheme, with Name and Guid attributes
        /// when a theme is given. When loadImagesData is true an empty Images element is added
        /// here. ItemTypes starts with ScreenTypePojo, and LoadXml tells it apart by Index.
        /// </summary>
        public string GetXml(bool loadImagesData = false, DashoTheme theme = null)
        {
            var document = new XmlDocument();
            var mdashRootNode = document.CreateElement("MDashTheme");

            if (theme != null)
            {
                var attNameNode = document.CreateAttribute("Name");
                attNameNode.Value = theme.Name;
                mdashRootNode.Attributes.Append(attNameNode);

                var attGuidNode = document.CreateAttribute("Guid");
                attGuidNode.Value = theme.GUID;
                mdashRootNode.Attributes.Append(attGuidNode);
            }
            document.AppendChild(mdashRootNode);

            if (loadImagesData)
            {
                var imagesNode = document.CreateElement("Images");
                mdashRootNode.AppendChild(imagesNode);
            }

            var definedTypesNode = document.CreateElement("ItemTypes");
            mdashRootNode.AppendChild(definedTypesNode);
            definedTypesNode.AppendChild(DashoScreen.ScreenTypePojo.GetXmlElement(document));
            foreach (DashoItemTypes.DashoTypePojo item in DashoBase.DashoTypes)
                definedTypesNode.AppendChild(item.GetXmlElement(document));

            var landscapeNode = document.CreateElement("LandscapeScreens");
            mdashRootNode.AppendChild(landscapeNode);
            foreach (DashoScreen item in LandscapeScreens)
                landscapeNode.AppendChild(item.GetXmlElement(document, "", true));

            var portraitNode = document.CreateElement("PortraitScreens");
            mdashRootNode.AppendChild(portraitNode);
            foreach (DashoScreen item in PortraitScreens)
                portraitNode.AppendChild(item.GetXmlElement(document, "", true));
            return document.OuterXml;
        }

        /// <summary>
        /// Returns null for any orientation other than landscape or portrait. ScreenIndex must lie
        /// within the matching list.
        /// </summary>
        public DashoBase GetCurrentScreen()
        {
            if (Orientation == Orientation.Landscape)
                return LandscapeScreens[ScreenIndex];
            else if (Orientation == Orientation.Portrait)
                return PortraitScreens[ScreenIndex];
            else
                return null;
        }

        /// <summary>
        /// The previous toast is cancelled first, so quick swipes do not queue up a line of
        /// messages.
        /// </summary>
        Toast currentScreenToast;
        public void SetScreen()
        {
            DashoActivity.act.RunOnUiThread(() =>
            {
                if (Orientation == Orientation.Landscape)
                {
                    RemoveAllViews();
                    AddView(LandscapeScreens[ScreenIndex], ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
                }
                else if (Orientation == Orientation.Portrait)
                {
                    RemoveAllViews();
                    AddView(PortraitScreens[ScreenIndex], ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
                }
                if (currentScreenToast != null)
                    currentScreenToast.Cancel();
                // The shown number is one-based: ScreenIndex 0 displays "Screen 1". The toast
                // still shows when neither orientation branch replaced the view.
                currentScreenToast = Toast.MakeText(Context, Context.Resources.GetString(Resource.String.Screen) + " " + (ScreenIndex + 1).ToString(), ToastLength.Short);
                currentScreenToast.Show();
            });
        }


        /// <summary>
        /// The view is swapped only when the orientation actually changed and
        /// TalreRo.GlobalVars.RotationConfig is 0; Orientation is updated in both cases.
        /// </summary>
        protected override void OnConfigurationChanged(Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
            if (newConfig.Orientation != Orientation)
            {
                Orientation = newConfig.Orientation;
                if (TalreRo.GlobalVars.RotationConfig == 0)
                    SetScreen();
            }
        }

        /// <summary>
        /// Inserts a new default screen just after position in both lists, or appends when position
        /// equals Count, then shows the portrait insert index. For example, with three screens and
        /// position 1, both inserts go to index 2 and ScreenIndex becomes 2. With empty lists and
        /// position 0, both lists append and ScreenIndex is 0.
        /// </summary>
        public void AddScreen(int position)
        {
            DashoScreen dashoScreen = new DashoScreen(Context, LandscapeScreens.Count > 0);
            dashoScreen.SelectedDashoType = DashoItemTypes.DashoScreenType.TYPE_INDEX;
            dashoScreen.LoadDefaultScreenSettings();
            dashoScreen.AddScreen += Dasho_AddScreen;
            dashoScreen.Save += Dasho_Save;
            dashoScreen.DeleteScreen += Dasho_DeleteScreen;
            if (position == LandscapeScreens.Count)
                LandscapeScreens.Add(dashoScreen);
            else
                LandscapeScreens.Insert(position + 1, dashoScreen);

            dashoScreen = new DashoScreen(Context, PortraitScreens.Count > 0);
            dashoScreen.SelectedDashoType = DashoItemTypes.DashoScreenType.TYPE_INDEX;
            dashoScreen.LoadDefaultScreenSettings();
            dashoScreen.AddScreen += Dasho_AddScreen;
            dashoScreen.Save += Dasho_Save;
            dashoScreen.DeleteScreen += Dasho_DeleteScreen;
            if (position == PortraitScreens.Count)
            {
                PortraitScreens.Add(dashoScreen);
                ScreenIndex = position;
            }
            else
            {
                PortraitScreens.Insert(position + 1, dashoScreen);
                ScreenIndex = position + 1;
            }


            SetScreen();
        }

        /// <summary>
        /// Index 0 is never deleted. A screen found in neither list also resolves to 0, so nothing
        /// happens for it. After a delete, swip moves one screen back and redraws.
        /// </summary>
        private void Dasho_DeleteScreen(DashoScreen screen, bool swip = true)
        {
            var selectedIndex = 0;
            if (LandscapeScreens.Contains(screen))
                selectedIndex = LandscapeScreens.IndexOf(screen);
            else if (PortraitScreens.Contains(screen))
                selectedIndex = PortraitScreens.IndexOf(screen);

            if (selectedIndex != 0)
            {
                deleteScreen(selectedIndex);
                if (swip)
                    OnSwipeRight();
            }

        }

        /// <summary>
        /// Removes the same position from both lists so they stay parallel, after unsubscribing so
        /// the removed screens stop calling back.
        /// </summary>
        void deleteScreen(int position)
        {
            LandscapeScreens[position].AddScreen -= Dasho_AddScreen;
            LandscapeScreens[position].DeleteScreen -= Dasho_DeleteScreen;
            LandscapeScreens.RemoveAt(position);
            PortraitScreens[position].AddScreen -= Dasho_AddScreen;
            PortraitScreens[position].DeleteScreen -= Dasho_DeleteScreen;
            PortraitScreens.RemoveAt(position);
        }
        /// <summary>
        /// The screen's own index is always below Count, so the new screen lands directly after the
        /// requesting one.
        /// </summary>
        private void Dasho_AddScreen(DashoScreen screen)
        {
            if (LandscapeScreens.Contains(screen))
                AddScreen(LandscapeScreens.IndexOf(screen));
            else if (PortraitScreens.Contains(screen))
                AddScreen(PortraitScreens.IndexOf(screen));
        }

        /// <summary>
        /// Distance is in touch coordinates, that is pixels. Velocity is the GestureDetector fling
        /// speed in pixels per second.
        /// </summary>
        private const int SWIPE_DISTANCE_THRESHOLD = 100;
        private const int SWIPE_VELOCITY_THRESHOLD = 100;

        /// <summary>
        /// Touches reach the detector only while the current screen is not in edit mode. The base
        /// result is returned, so child views still receive the touches. If the detector throws, it
        /// is rebuilt and the event is fed once more.
        /// </summary>
        public override bool OnInterceptTouchEvent(MotionEvent ev)
        {
            var currentScreen = GetCurrentScreen();
            if (currentScreen != null)
            {
                if (!currentScreen.EditMode)
                {
                    try
                    {
                        gestureDetector.OnTouchEvent(ev);
                    }
                    catch (System.Exception)
                    {
                        gestureDetector = new GestureDetector(Context, this);
                        gestureDetector.OnTouchEvent(ev);
                    }
                }
            }
            return base.OnInterceptTouchEvent(ev);
        }


        public bool OnDown(MotionEvent e)
        {
            return true;
        }

        /// <summary>
        /// A fling counts as a swipe only when it is more horizontal than vertical, covers more
        /// than 100 pixels and moves faster than 100 px/s. For example, a fling from x = 500 to x =
        /// 300 gives -200, which is a left swipe to the next screen.
        /// </summary>
        public bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY)
        {
            var distanceX = e2.GetX() - e1.GetX();
            var distanceY = e2.GetY() - e1.GetY();

            if (System.Math.Abs(distanceX) > System.Math.Abs(distanceY) &&
                System.Math.Abs(distanceX) > SWIPE_DISTANCE_THRESHOLD &&
                System.Math.Abs(velocityX) > SWIPE_VELOCITY_THRESHOLD)
            {
                if (distanceX > 0)
                    OnSwipeRight();
                else
                    OnSwipeLeft();

                return true;
            }

            return false;
        }

        /// <summary>
        /// Wraps to the first screen: with three screens, index 2 becomes 3, which resets to 0.
        /// LandscapeScreens.Count serves both orientations because the lists are parallel.
        /// </summary>
        private void OnSwipeLeft()
        {
            ScreenIndex = ScreenIndex + 1;
            if (ScreenIndex >= LandscapeScreens.Count)
                ScreenIndex = 0;
            SetScreen();
        }

        /// <summary>
        /// Wraps from index 0 to the last screen, Count - 1.
        /// </summary>
        private void OnSwipeRight()
        {
            ScreenIndex = ScreenIndex - 1;
            if (ScreenIndex < 0)
                ScreenIndex = LandscapeScreens.Count - 1;
            SetScreen();
        }

        /// <summary>
        /// The remaining listener callbacks do nothing; the ones that return false report the event
        /// as not handled.
        /// </summary>
        public void OnLongPress(MotionEvent e)
        {

        }

        public bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY)
        {
            return false;
        }

        public void OnShowPress(MotionEvent e)
        {

        }

        public bool OnSingleTapUp(MotionEvent e)
        {
            return false;
        }

    }
}

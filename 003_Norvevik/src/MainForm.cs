/*
 * Drives the main window: a borderless layered form whose whole picture is composed into one
 * offscreen bitmap and pushed to the screen, with category tiles, sound tiles, a system menu and
 * parameter sliders hit-tested through a colour mask. Mouse and key handlers turn clicks into
 * selections. A selected sound loads a patch from the synth manager, gets one slider per meta
 * parameter, and plays through the shared engine under a lock on Program.Engine. Menu actions are
 * methods tagged with NorvevikSystemEvent, found by reflection at load and dispatched by the
 * system menu manager. Patches round-trip through an XML file, and exports render the patch
 * offline, normalise the peak and write audio files.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Norvevik.Managing;
using Norvevik.Managing.CategoryManagementHelper;
using System.Drawing;
using Norvevik.Data;
using zenroVik;
using System.Globalization;
using Norvevik.Helper;
using Norvevik.Forms;
using Norvevik.CustomControl;
using System.Linq;
using System.Drawing.Text;
using System.Drawing.Drawing2D;
using System.Xml;
using cylerelAudioExporter;
using System.Diagnostics;
using Microsoft.VisualBasic.Devices;
using Microsoft.VisualBasic;
using System.Text;
using Norvevik.CustomControl.Exporters;
using cylerelLicensing;
using Norvevik.CustomControl.EventArgument;
using Norvevik.CustomControl.ValueParameter;
using Norvevik.CustomControl.VisualParameter;

namespace Norvevik
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Folder that holds the running executable. The add-on search looks in its AddOns
        /// subfolder.
        /// </summary>
        private string m_folder = "";
        /// <summary>
        /// The patch currently in use, shared with Program.Engine. Live changes happen only while
        /// holding the engine lock; offline rendering in Render is the exception. It is null until
        /// a sound is selected or a file is loaded, and the export and stop paths check for that
        /// before touching it.
        /// </summary>
        private Patch m_patch;
        private SynthManager m_synthManager = new SynthManager();
        /// <summary>
        /// Built in SetWindowBackground from the background size. It maps a point to a mask colour
        /// and a region number for hit-testing, and it supplies the tile size lists that the image
        /// managers and DrawForm read.
        /// </summary>
        private ClickableManager m_clickableManager;
        private CategoryImageManager m_categoryImageManager;
        private SoundImageMangaer m_soundImageManager;
        private SystemMenuManager m_systemMenuManager;
        /// <summary>
        /// Holds the embedded font. The font data lives in m_fontMemory, unmanaged memory that has
        /// to outlive this collection; both are released in MainForm_FormClosing.
        /// </summary>
        private PrivateFontCollection m_privateFontCollection;
        /// <summary>
        /// Unmanaged copy of the font bytes, allocated in LoadFont. It is zero before loading and
        /// again after MainForm_FormClosing frees it.
        /// </summary>
        private IntPtr m_fontMemory = IntPtr.Zero;
        /// <summary>
        /// Start folders for the open, save and export dialogs. They are seeded from settings at
        /// load and updated to the folder of each file the user picks. An empty value makes the
        /// dialog fall back to the user's documents folder.
        /// </summary>
        private string m_lastOpenSoundFolder = "";
        private string m_lastSavedSoundFolder = "";
        private string m_lastSavedAudioFolder = "";
        /// <summary>
        /// Cursor position inside the form at the last mouse press. Window dragging in
        /// MainForm_MouseMove moves the form by the cursor's offset from this point.
        /// </summary>
        private Point m_formLastPoint;
        /// <summary>
        /// Mask colour under the cursor at the last press. A fully transparent value here is what
        /// enables dragging the window in MainForm_MouseMove.
        /// </summary>
        private Color m_mouseDownPointColorFromMask;
        private Color m_mouseDownPointColorFromFormCapture;
        /// <summary>
        /// Hover state as of the last redraw, compared on each mouse move so the form is redrawn
        /// only when some hover target changes. MainForm_MouseLeave sets these three back to their
        /// starting values.
        /// </summary>
        private string m_beforCategoryHoverNeme = string.Empty;
        private string m_beforSoundHoverName = string.Empty;
        private int m_beforSystemHoverNumber = Int32.MaxValue;
        private ControlManager m_controlManger;
        private AnimationManager m_animationManager;
        private CategoryManager m_categoryManager;
        private Bitmap m_workspaceBase;
        private Random m_random = new Random();
        /// <summary>
        /// Set by the Exit menu event. MainForm_MouseUp sees it after the event runs and asks for
        /// confirmation; a No answer in ConfirmClose clears it again.
        /// </summary>
        private bool m_bExit = false;
        /// <summary>
        /// Whether Ctrl was held at the last key event, updated in both KeyDown and KeyUp. It makes
        /// the wheel scroll sounds instead of categories, and turns a menu Play click into a stop.
        /// </summary>
        private bool m_bPressCtrl = false;
        /// <summary>
        /// Name of the slider that had focus when the window was minimised. MainForm_Resize gives
        /// focus back to the slider with this name.
        /// </summary>
        private string m_beforeMinimizeFucusedName;
        /// <summary>
        /// Set when licensing fails in MainForm_Shown. ConfirmClose then returns without asking
        /// anything.
        /// </summary>
        private bool m_wasLicenseError = false;
        /// <summary>
        /// The last command-line argument containing ".dspSound", or null when there is none. It is
        /// loaded only near the end of MainForm_Load, once every manager exists.
        /// </summary>
        private string m_startUpPathOfDPSSOUND;
        /// <summary>
        /// Set on every system menu mouse-up, before the event runs. SystemPlay reads it together
        /// with m_bPressCtrl to turn Ctrl plus a Play click into a stop, and only that branch
        /// clears it.
        /// </summary>
        private bool m_bPlayEventFromPlayButtonClick = false;

        protected override CreateParams CreateParams
        {
            get
            {
                var params2 = base.CreateParams;
                // Adds the WS_EX_LAYERED extended style, which UpdateLayeredWindow in SetBits
                // requires. Without it the window could not take the per-pixel alpha picture, and
                // its transparent parts would not show what lies behind.
                params2.ExStyle = params2.ExStyle | 0x00080000;
                return params2;
            }
        }

        /// <summary>
        /// The synths are registered and the engine started here, before any patch can be loaded.
        /// The command-line file is only remembered, because loading it needs the managers that
        /// MainForm_Load builds.
        /// </summary>
        public MainForm(string[] commandoLineArg)
        {
            Assembly executingAssembly = Assembly.GetExecutingAssembly();
            // The folder of the executable, so "C:\Tools\DspAnime\Norvevik.exe" gives
            // "C:\Tools\DspAnime" (and a Linux path its folder too).
            m_folder = Path.GetDirectoryName(executingAssembly.Location);

            // UserPaint together with AllPaintingInWmPaint and double buffering keeps the form
            // from painting its own background between the frames that DrawForm pushes.
            SetStyle(ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
            InitializeComponent();

            m_synthManager.RegisterSynthesizers();
            Program.Engine.Start();

            // Each argument containing ".dspSound" overwrites the previous one, so with
            // "a.dspSound b.dspSound" only b is kept. The test is a substring match, so
            // "x.dspSound.bak" is taken as well.
            foreach (var commandLineArg in commandoLineArg)
            {
                if (commandLineArg.Contains(".dspSound"))
                {
                    this.m_startUpPathOfDPSSOUND = commandLineArg;
                }
            }
        }

        ~MainForm()
        {
        }

        /// <summary>
        /// Must run before the image managers are set up. It sizes the form to the background
        /// picture, so a 1024 by 640 PNG gives a 1024 by 640 form, and the ClickableManager builds
        /// its mask lists for that size.
        /// </summary>
        private void SetWindowBackground()
        {
            m_workspaceBase = new Bitmap(this.GetType(), "Resources.WorkspaceBase.png");
            BackColor = Color.Transparent;
            this.FormBorderStyle = FormBorderStyle.None;
            this.Width = m_workspaceBase.Size.Width;
            this.Height = m_workspaceBase.Size.Height;
            m_clickableManager = new ClickableManager(this.GetType(), new Size(Width, Height));
        }

        /// <summary>
        /// パッチを開始させる関数
        /// </summary>
        /// <param name="patch">引数に指定したパッチを開始させます。</param>
        private void StartPatch(Patch patch)
        {
            // Stops and closes the previous patch first, in its own lock. The lock is re-entrant,
            // so taking it again below on the same thread does not block.
            StopPreviousPatch();

            // The engine's audio thread processes the patch under the same lock.
            lock (Program.Engine)
            {
                // The engine gets the patch and Init runs inside the same lock, so the engine
                // never processes this patch before it is initialised.
                m_patch = patch;
                Program.Engine.Patch = m_patch;
                m_patch.Init();
            }
        }

        /// <summary>
        /// ロード中のパッチを停止させ、パッチを閉じます。
        /// </summary>
        private void StopPreviousPatch()
        {
            lock (Program.Engine)
            {
                if (m_patch != null)
                {
                    m_patch.KillAllVoices();
                    m_patch.Close();
                }
            }
        }

        /// <summary>
        /// KeyOff
        /// </summary>
        private void KeyOff()
        {
            // Sends a stop at velocity 1.0 to all voices and then kills them, so nothing keeps
            // sounding through a release. It needs m_patch to be set; callers either check it or
            // know that a sound is selected.
            StopVoiceParams stopStruct = new StopVoiceParams();
            stopStruct.StopParameters.Add("Velocity", 1.0f);
            lock (Program.Engine)
            {
                m_patch.StopAllVoices(0, stopStruct);
                m_patch.KillAllVoices();
            }
        }

        /// <summary>
        /// KeyOn
        /// </summary>
        private void KeyOn()
        {
            // Starts one voice at velocity 1.0 and pitch 0.0 under the engine lock. The patch must
            // already have been started with StartPatch, as SystemPlay does right before this
            // call.
            StartVoiceParams startStruct = new StartVoiceParams();
            startStruct.StartParameters.Add("Velocity", 1.0f);
            startStruct.StartParameters.Add("Pitch", 0.0f);
            lock (Program.Engine)
            {
                m_patch.StartVoice(0, startStruct);
            }
        }

        /// <summary>
        /// Collects categories from every file in the AddOns folder, sorts them by Order and hands
        /// them to the category manager, then tells it loading is done. A missing folder leaves the
        /// manager empty. Adding happens only after every file has been read, so an exception from
        /// any one file lands in the outer catch, and then no category is added at all.
        /// </summary>
        private void GetCategoriesFromAddOns()
        {
            try
            {
                string addonDirectory = Path.Combine(m_folder, "AddOns");
                if (Directory.Exists(addonDirectory))
                {
                    List<NorvevikCategory> categories = new List<NorvevikCategory>();
                    foreach (string dllFile in Directory.GetFiles(addonDirectory))
                    {
                        // Every file in the folder is loaded as an assembly, whatever its
                        // extension.
                        Assembly categoryAssembly = Assembly.UnsafeLoadFrom(dllFile);
                        foreach (Module module in categoryAssembly.GetModules())
                        {
                            GetModuleAttribute(module, categories);
                        }
                    }

                    // Ascending by Order, so orders 3, 1, 2 come out as 1, 2, 3. List.Sort is not
                    // stable, so categories with equal orders may end up in either relative order.
                    categories.Sort((c1, c2) =>
                    {
                        return c1.Order - c2.Order;
                    });

                    foreach (NorvevikCategory category in categories)
                    {
                        m_categoryManager.AddManagementItem(category);
                    }

                    // Called once, after the last category has been added.
                    m_categoryManager.PostAllCategoryLoaded();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Errors stay local to a module: an exception from the attribute lookup or from GetTypes
        /// is shown, and the remaining modules and files are still searched.
        /// </summary>
        private void GetModuleAttribute(Module module, List<NorvevikCategory> categories)
        {
            try
            {
                // Only modules marked with NorvevikDllAttribute are searched for categories.
                NorvevikDllAttribute dllAttribute = Attribute.GetCustomAttribute(module, typeof(NorvevikDllAttribute)) as NorvevikDllAttribute;
                if (dllAttribute != null)
                {
                    foreach (Type type in module.GetTypes())
                    {
                        GetNorvevikCategoryInstance(type, categories);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
        }

        /// <summary>
        /// Creates a category only for a type that carries NorvevikCategoryAttribute and passes the
        /// version check. Activator.CreateInstance needs a public parameterless constructor. The
        /// attribute's Order is copied onto the instance for the sort in GetCategoriesFromAddOns.
        /// </summary>
        private void GetNorvevikCategoryInstance(Type type, List<NorvevikCategory> categories)
        {
            NorvevikCategoryAttribute categoryAttribute = Attribute.GetCustomAttribute(type, typeof(NorvevikCategoryAttribute)) as NorvevikCategoryAttribute;
            if (categoryAttribute != null)
            {
                // CheckingVersion has already shown its message when it returns false, and the
                // incompatible category is then skipped so loading goes on with the rest.
                if (!CheckingVersion(categoryAttribute.Version, categoryAttribute.Name))
                {
                    return;
                }
                NorvevikCategory categoryClass = Activator.CreateInstance(type) as NorvevikCategory;
                categoryClass.Order = categoryAttribute.Order;

                if (categoryClass != null)
                {
                    categories.Add(categoryClass);
                }
            }
        }

        /// <summary>
        /// 指定したビットマップを描画
        /// </summary>
        /// <param name="bitmap">描画するビットマップ</param>
        private void SetBits(Bitmap bitmap)
        {
            // UpdateLayeredWindow blends with per-pixel alpha, so only a canonical 32-bit format
            // with an alpha channel is accepted. The Bitmap(Width, Height) that DrawForm creates
            // is 32bpp ARGB and passes this check.
            if (!Image.IsCanonicalPixelFormat(bitmap.PixelFormat) ||
                !Image.IsAlphaPixelFormat(bitmap.PixelFormat))
            {
                throw new ApplicationException("The picture must be a 32bit picture with alpha channel.");
            }

            IntPtr oldBits = IntPtr.Zero;
            // A screen DC and a compatible memory DC. The bitmap is selected into the memory DC,
            // which is the source that UpdateLayeredWindow copies from.
            IntPtr screenDC = Win32API.GetDC(IntPtr.Zero);
            IntPtr hBitmap = IntPtr.Zero;
            IntPtr memDc = Win32API.CreateCompatibleDC(screenDC);

            try
            {
                // The form's current Left and Top go into the update, so the picture lands where
                // the window is. Dragging in MainForm_MouseMove changes Left and Top, and the next
                // call uses the new place.
                var topLoc = new Win32API.Win32Point(this.Left, this.Top);
                var bitMapSize = new Win32API.Win32Size(bitmap.Width, bitmap.Height);
                var blendFunc = new Win32API.BLENDCUNCTION();
                var srcLoc = new Win32API.Win32Point(0, 0);

                // The HBITMAP is a GDI copy of the managed bitmap and has to be deleted in the
                // finally block.
                hBitmap = bitmap.GetHbitmap(Color.FromArgb(0));
                oldBits = Win32API.SelectObject(memDc, hBitmap);

                // AC_SRC_OVER with AC_SRC_ALPHA uses each pixel's own alpha, and a
                // SourceConstantAlpha of 255 adds no extra fading on top of it.
                blendFunc.BlendOp = Win32API.AC_SRC_OVER;
                blendFunc.SourceConstantAlpha = 255;
                blendFunc.AlphaFormat = Win32API.AC_SRC_ALPHA;
                blendFunc.BlendFlags = 0;

                Win32API.UpdateLayeredWindow(Handle, screenDC, ref topLoc, ref bitMapSize, memDc, ref srcLoc, 0, ref blendFunc, Win32API.ULW_ALPHA);
            }
            finally
            {
                // The old object is selected back before the bitmap is deleted, because a GDI
                // bitmap still selected into a DC should not be deleted. If GetHbitmap never
                // succeeded there is nothing to restore. The two DCs are released whatever
                // happened.
                if (hBitmap != IntPtr.Zero)
                {
                    Win32API.SelectObject(memDc, oldBits);
                    Win32API.DeleteObject(hBitmap);
                }
                Win32API.ReleaseDC(IntPtr.Zero, screenDC);
                Win32API.DeleteDC(memDc);
            }
        }

        /// <summary>
        /// 描画
        /// </summary>
        private void DrawForm()
        {
            // Recomposes the whole window into a new offscreen bitmap on every call and pushes it
            // with SetBits; nothing is painted in a Paint handler. Until m_categoryImageManager
            // exists, the frame stays fully transparent.
            Bitmap bmp = new Bitmap(Width, Height);
            Graphics g = Graphics.FromImage(bmp);
            g.SmoothingMode = SmoothingMode.HighQuality;

            g.Clear(Color.Transparent);

            if (m_categoryImageManager != null)
            {
                // Layers are drawn back to front: background, one illustration, animation,
                // category tiles, sound tiles, system menu, then the sliders. Each later layer
                // covers the earlier ones.
                g.DrawImage(m_workspaceBase, 0, 0, m_workspaceBase.Width, m_workspaceBase.Height);
                // With no sound selected (an empty name), the selected category's illustration is
                // shown; otherwise the selected sound's illustration is shown.
                if (m_soundImageManager.CurrentSelectName == string.Empty)
                {
                    m_categoryImageManager.DrawIllustImage(g);
                }
                else
                {
                    m_soundImageManager.DrawIllustImage(g);
                }
                m_animationManager.DrawingAnime(g);
                m_categoryImageManager.DrawImages(g, m_clickableManager.CategoryMaskImageSizeList);
                m_soundImageManager.DrawImages(g, m_clickableManager.SoundMaslImageSizeList);
                m_systemMenuManager.DrawImages(g);

                // Sliders are drawn into this same frame with their current value, each by its own
                // DrawControl.
                foreach (var control in this.Controls)
                {
                    var childControl = control as UserControl;
                    if (childControl != null)
                    {
                        var sliderControl = childControl as NorvevikRandomRangeSlider;
                        if (sliderControl != null)
                        {
                            MRRSValueParameter valueParameter = sliderControl.ValueParameter;
                            sliderControl.DrawControl(g, valueParameter.CurrentValue);
                        }
                    }
                }
            }
            // The graphics and the bitmap are disposed only after SetBits, which reads the bitmap.
            SetBits(bmp);
            g.Dispose();
            bmp.Dispose();
        }

        /// <summary>
        /// 終了確認
        /// </summary>
        private void ConfirmClose()
        {
            // After a licensing failure, no question is asked.
            if(m_wasLicenseError)
            {
                return;
            }
            ConfirmWindow confirmWindow = new ConfirmWindow("DSP Animeを終了しますか?", ConfirmWindow.ConfirmWindowButtons.YesNo);
            confirmWindow.Size = new Size(240, 100);
            DropShadowForm confirmForm = new DropShadowForm(DropShadowForm.MessageType.Question, confirmWindow, "終了確認");
            // Yes closes the form, which runs MainForm_FormClosing. Any other answer keeps the
            // application open and clears m_bExit, so the next mouse-up does not ask again.
            if (confirmForm.ShowDialog() == DialogResult.Yes)
            {
                Close();
                return;
            }
            m_bExit = false;
        }

        /// <summary>
        /// サウンド用コントロールの追加
        /// </summary>
        /// <param name="solidLineColor">実線の色</param>
        /// <param name="randomRangeLineColor">ランダムレンジ線の色</param>
        /// <param name="selectedTextColor">選択時の色</param>
        /// <param name="unselectedTextColor">未選択時の色</param>
        private void AddControls(Color solidLineColor, Color randomRangeLineColor, Color selectedTextColor, Color unselectedTextColor)
        {
            /// コントロールの作成
            Image thumbImage = new Bitmap(GetType(), "Resources.ThumbImage.png");
            Image sliderBackgroundImage = new Bitmap(GetType(), "Resources.SliderBackground.png");
            // Builds one slider per meta parameter of m_patch, so m_patch must already be the
            // newly loaded patch. The thumb and background bitmaps loaded above are shared by all
            // of these sliders.
            List<MRRSVisualParameter> mrrsVisualList = new List<MRRSVisualParameter>();

            List<Tuple<MRRSValueParameter, MRRSVisualParameter>> parameters = new List<Tuple<MRRSValueParameter, MRRSVisualParameter>>();
            for (int i = 0; i < m_patch.MetaParameters.Count; i++)
            {
                MRRSVisualParameter visualParameter = new MRRSVisualParameter();
                // Sliders are stacked 55 pixels apart at x = 615, starting from y = 160: index 0
                // sits at 160 and index 2 at 270. The position uses the meta-parameter index, so a
                // parameter that gets no slider leaves its slot empty.
                visualParameter.SetLocation(new Point(615, 160 + 55 * i));
                // Under Mono, libgdiplus measures and draws a private collection's font wrongly (heights
                // in the thousands, boxes for letters): there the installed family of the same name is used.
                visualParameter.SetSize(new Size(200, 20), Type.GetType("Mono.Runtime") != null ? new FontFamily(m_privateFontCollection.Families.First().Name) : m_privateFontCollection.Families.First(), 11, 11);
                visualParameter.SetBaseLineStyle(Color.Black, 1, LineCap.Round);
                visualParameter.SetSlidLineStyle(solidLineColor, 7);
                visualParameter.SetRandomRangeLineStyle(randomRangeLineColor, 7);
                visualParameter.SetShadowStyle(Color.Transparent, 10);
                visualParameter.SetThumbImage(thumbImage, true);
                visualParameter.SliderName = m_patch.MetaParameters[i].Name;
                visualParameter.SetSliderBackgroundImage(sliderBackgroundImage, false);
                visualParameter.SetTextBrushes(selectedTextColor, unselectedTextColor);
                MRRSValueParameter valueParameter = null;
                // The display type picks the value model. Integer and Real both pass the numeric
                // range and step count and differ only in the boolean after 1f, which is true for
                // Integer. Descrete passes the default together with the list of step strings. Any
                // other type gets no slider.
                switch (m_patch.MetaParameters[i].DisplayType)
                {
                    case MetaParameter.StepType.Integer:
                        // The default is parsed with the invariant culture, so "0.5" reads as one
                        // half on every system locale.
                        valueParameter = new MRRSValueParameter(m_patch.MetaParameters[i].Name, visualParameter.SliderWidth, float.Parse(m_patch.MetaParameters[i].Default, CultureInfo.InvariantCulture), m_patch.MetaParameters[i].MaxStepValue, m_patch.MetaParameters[i].MinStepValue, (float)m_patch.MetaParameters[i].Steps, 100f, 1f, true, false);
                        break;
                    case MetaParameter.StepType.Real:
                        valueParameter = new MRRSValueParameter(m_patch.MetaParameters[i].Name, visualParameter.SliderWidth, float.Parse(m_patch.MetaParameters[i].Default, CultureInfo.InvariantCulture), m_patch.MetaParameters[i].MaxStepValue, m_patch.MetaParameters[i].MinStepValue, (float)m_patch.MetaParameters[i].Steps, 100f, 1f, false, false);
                        break;
                    case MetaParameter.StepType.Descrete:
                        valueParameter = new MRRSValueParameter(m_patch.MetaParameters[i].Name, visualParameter.SliderWidth, m_patch.MetaParameters[i].Default, m_patch.MetaParameters[i].StepStrings, 100f, 1f, false);
                        break;
                    default:
                        break;
                }
                if (valueParameter != null)
                {
                    parameters.Add(new Tuple<MRRSValueParameter, MRRSVisualParameter>(valueParameter, visualParameter));
                }
            }
            // The sliders are registered under the current sound name, together with the update
            // and mouse-up handlers. Callers then fetch them by that name from the ControlManager
            // and add them to Controls.
            m_controlManger.AddControls(m_soundImageManager.CurrentSelectName, parameters, new SliderUpdateEventHandler(MRRS_SliderUpdate), new SliderEventHandler(MRRS_MouseUp));
        }


        /// <summary>
        /// サウンドの画像をリセットし、１枚目を描画します
        /// </summary>
        private void ResetSoundImages()
        {
            // Used after a category click. The sound tiles are refilled for the new category, the
            // selection is cleared in both the image manager and the category manager, and the
            // sound scroll goes back to its start.
            m_soundImageManager.SetImagesList(m_categoryManager.GetDisplayingSoundImages());
            m_soundImageManager.SetCurrentDrawNormalImages();
            // The scroll button flags are read before the ResetScroll below, so they show the
            // state before the reset; MainForm_MouseClick reads them again afterwards.
            m_systemMenuManager.IsSoundScrolling = m_categoryManager.Scrolling.CheckFlag(ScrollManager.KindOfScrolling.Sound, ScrollManager.ScrollFlags.CanScrolling);
            m_systemMenuManager.IsSoundScrollingLeft = m_categoryManager.Scrolling.CheckFlag(ScrollManager.KindOfScrolling.Sound, ScrollManager.ScrollDirection.Increment);
            m_systemMenuManager.IsSoundScrollingRight = m_categoryManager.Scrolling.CheckFlag(ScrollManager.KindOfScrolling.Sound, ScrollManager.ScrollDirection.Decrement);
            m_soundImageManager.ResetSelectName();
            m_categoryManager.SetEmptyToCurrentSelectSoundName();
            m_categoryManager.Scrolling.ResetScroll(ScrollManager.KindOfScrolling.Sound);
            m_systemMenuManager.IsSelectedSound = false;
        }

        /// <summary>
        /// フォントをロードし、プライベートコレクションに格納する処理を行います
        /// </summary>
        private void LoadFont()
        {
            // Reads the embedded TTF resource into an array and copies it into unmanaged memory
            // for AddMemoryFont. m_fontMemory owns that memory, which keeps the font data at a
            // fixed address for the life of the collection.
            m_privateFontCollection = new PrivateFontCollection();

            Stream fontStream = GetType().Assembly.GetManifestResourceStream(this.GetType(), "Resources.rounded-x-mplus-1p-bold.ttf");
            byte[] fontData = new Byte[fontStream.Length];
            fontStream.Read(fontData, 0, fontData.Length);
            fontStream.Close();
            fontStream.Dispose();
            m_fontMemory = Marshal.AllocCoTaskMem(fontData.Length);
            Marshal.Copy(fontData, 0, m_fontMemory, fontData.Length);
            m_privateFontCollection.AddMemoryFont(m_fontMemory, fontData.Length);
        }

        /// <summary>
        /// システムメニューに属性が付いたメソッドを登録します。
        /// </summary>
        private void AddSystemMenuEvent()
        {
            // Every non-public instance method of this form that carries
            // NorvevikSystemEventAttribute is bound to this instance and registered under the
            // attribute's event name. m_systemMenuManager must exist first. A method whose
            // signature does not match SystemEventHandler makes CreateDelegate throw, and the
            // catch in MainForm_Load then closes the form.
            foreach (MethodInfo method in GetType().GetMethods(BindingFlags.Instance | BindingFlags.NonPublic))
            {
                foreach (object attribute in method.GetCustomAttributes(false))
                {
                    var systemEvent = attribute as NorvevikSystemEventAttribute;
                    if (systemEvent != null)
                    {
                        this.m_systemMenuManager.AddSystemEvent(systemEvent.EventName, (SystemEventHandler)Delegate.CreateDelegate(typeof(SystemEventHandler), this, method.Name));
                    }
                }
            }
        }

        /// <summary>
        /// カテゴリとサウンドの画像５枚分スクロールを行い、画面上にカテゴリとサウンドが載った状態にします。
        /// </summary>
        private void SimulationScrollForLoadPath()
        {
            // Restores the view after a file load. Both scrolls go back to their start, then each
            // panel scrolls forward one step at a time until the selected category, and then the
            // selected sound, are on screen. The loops end only when that happens, so the names
            // set in LoadPatch must be among the displayable lists.
            this.m_categoryManager.Scrolling.ResetScroll(ScrollManager.KindOfScrolling.Category);

            m_systemMenuManager.IsCategoryScrollingUp = m_categoryManager.Scrolling.CheckFlag(ScrollManager.KindOfScrolling.Category, ScrollManager.ScrollDirection.Decrement);
            m_systemMenuManager.IsCategoryScrollingDown = m_categoryManager.Scrolling.CheckFlag(ScrollManager.KindOfScrolling.Category, ScrollManager.ScrollDirection.Increment);
            m_categoryImageManager.SetImagesList(m_categoryManager.GetDisplayingCategoryImages());

            while (!m_categoryImageManager.CheckHasCurrentSelectImages())
            {
                ScrollingCategory(true);
            }
            this.m_categoryManager.Scrolling.ResetScroll(ScrollManager.KindOfScrolling.Sound);

            m_systemMenuManager.IsSoundScrolling = m_categoryManager.Scrolling.CheckFlag(ScrollManager.KindOfScrolling.Sound, ScrollManager.ScrollFlags.CanScrolling);
            m_systemMenuManager.IsSoundScrollingLeft = m_categoryManager.Scrolling.CheckFlag(ScrollManager.KindOfScrolling.Sound, ScrollManager.ScrollDirection.Increment);
            m_systemMenuManager.IsSoundScrollingRight = m_categoryManager.Scrolling.CheckFlag(ScrollManager.KindOfScrolling.Sound, ScrollManager.ScrollDirection.Decrement);
            m_soundImageManager.SetImagesList(m_categoryManager.GetDisplayingSoundImages());

            while (!m_soundImageManager.CheckHasCurrentSelectImages())
            {
                ScrollingSound(true);
            }
        }

        /// <summary>
        /// サウンド画像を５枚分スクロールする場合の処理を記述します。
        /// </summary>
        /// <param name="isScrollingRight">右にスクロールさせる場合はtrue、左にスクロールさせる場合はfalseを渡します。</param>
        private void ScrollingSound(bool isScrollingRight)
        {
            // The direction maps inversely onto the scroll enum: right (true) is Decrement and
            // left is Increment. After the scroll, the left and right button flags and the visible
            // tiles are refreshed from the new position.
            if (!isScrollingRight)
            {
                this.m_categoryManager.Scrolling.Scrolling(ScrollManager.KindOfScrolling.Sound, ScrollManager.ScrollDirection.Increment);
            }
            else
            {
                this.m_categoryManager.Scrolling.Scrolling(ScrollManager.KindOfScrolling.Sound, ScrollManager.ScrollDirection.Decrement);
            }
            m_systemMenuManager.IsSoundScrollingLeft = m_categoryManager.Scrolling.CheckFlag(ScrollManager.KindOfScrolling.Sound, ScrollManager.ScrollDirection.Increment);
            m_systemMenuManager.IsSoundScrollingRight = m_categoryManager.Scrolling.CheckFlag(ScrollManager.KindOfScrolling.Sound, ScrollManager.ScrollDirection.Decrement);
            m_soundImageManager.SetImagesList(m_categoryManager.GetDisplayingSoundImages());
            m_soundImageManager.SetCurrentDrawNormalImages();
        }

        /// <summary>
        /// カテゴリ画像を５枚分スクロールする場合の処理を記述します。
        /// </summary>
        /// <param name="isScrollingDown">下にスクロールさせる場合はtrue、上にスクロールさせる場合はfalseを渡します。</param>
        private void ScrollingCategory(bool isScrollingDown)
        {
            // Down (true) is Increment and up is Decrement. After the scroll, the up and down
            // button flags and the visible category tiles are refreshed from the new position.
            if (!isScrollingDown)
            {
                this.m_categoryManager.Scrolling.Scrolling(ScrollManager.KindOfScrolling.Category, ScrollManager.ScrollDirection.Decrement);
            }
            else
            {
                this.m_categoryManager.Scrolling.Scrolling(ScrollManager.KindOfScrolling.Category, ScrollManager.ScrollDirection.Increment);
            }
            m_systemMenuManager.IsCategoryScrollingUp = m_categoryManager.Scrolling.CheckFlag(ScrollManager.KindOfScrolling.Category, ScrollManager.ScrollDirection.Decrement);
            m_systemMenuManager.IsCategoryScrollingDown = m_categoryManager.Scrolling.CheckFlag(ScrollManager.KindOfScrolling.Category, ScrollManager.ScrollDirection.Increment);
            m_categoryImageManager.SetImagesList(m_categoryManager.GetDisplayingCategoryImages());
            m_categoryImageManager.SetCurrentDrawNormalImages(false);
        }

        /// <summary>
        /// DLCのバージョンとアプリケーションのバージョンの互換性検査を行います。
        /// </summary>
        /// <param name="dlcVersion"></param>
        /// <param name="categoryName"></param>
        /// <returns></returns>
        private bool CheckingVersion(Version dlcVersion, string categoryName)
        {
            // Minor is compared only when the majors are equal, and build and revision are ignored. An
            // application at 1.3 accepts 1.2 and 1.3.5, and rejects 1.4 and 2.0.
            if (Program.Version.Major < dlcVersion.Major ||
                (Program.Version.Major == dlcVersion.Major && Program.Version.Minor < dlcVersion.Minor))
            {
                // The message names the add-on file as "DLC_" + name + ".dll" and lists both
                // versions. The method returns false only after the user has closed the box.
                string message = ("DLC_" + categoryName + ".dllは、このアプリケーションのバージョンでは使えません。");
                message += "\nこれを使うには、アプリケーションを新しいバージョンに更新してください。";

                message += "\n\n現在のアプリケーションのバージョン: " + Program.Version.ToString();
                message += ("\nDLC_" + categoryName + ".dllのバージョン: " + dlcVersion.ToString());
                MessageBox.Show(message, "エラー", MessageBoxButtons.OK);
                return false;
            }
            return true;
        }

        [NorvevikSystemEvent("Exit")]
        private void SystemExit()
        {
            // Only raises the flag. The question is asked in MainForm_MouseUp after the menu event
            // returns.
            m_bExit = true;
        }

        [NorvevikSystemEvent("LoadPatch")]
        private void SystemLoadPatch()
        {
            // A running sound is stopped before the dialog opens, so nothing plays while a file is
            // chosen. This happens even when the dialog is then cancelled.
            if (m_patch != null)
            {
                StopPreviousPatch();
                KeyOff();
                m_animationManager.Stop();
            }

            // The shared open dialog is reconfigured for sound files on every call, because the
            // designer set it up for a different extension.
            m_openFileDialog.DefaultExt = "dspSound";
            m_openFileDialog.Filter = "DSP Anime files|*.dspSound|All files|*.*";
            m_openFileDialog.Title = "Select the DSP Anime file to load";
            m_openFileDialog.FileName = "";
            m_openFileDialog.Multiselect = false;
            m_openFileDialog.CheckFileExists = true;
            if (m_lastOpenSoundFolder != "")
            {
                m_openFileDialog.InitialDirectory = m_lastOpenSoundFolder;
            }
            else
            {
                m_openFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }

            // The folder is remembered even if loading then fails. IsLoadedPatch is set and the
            // form redrawn only when loading succeeds.
            if (m_openFileDialog.ShowDialog() == DialogResult.OK)
            {
                m_lastOpenSoundFolder = Path.GetDirectoryName(m_openFileDialog.FileName);
                if (LoadPatch(m_openFileDialog.FileName))
                {
                    m_systemMenuManager.IsLoadedPatch = true;
                    DrawForm();
                }
            }
        }

        private bool LoadPatch(string fileName)
        {
            // Expects a DSPsound root with category and sound elements carrying a name, and param
            // elements carrying name, value, randomMin and randomMax, as SavePatch writes them. A
            // missing element or attribute, or a bad number, throws; the catch turns that into a
            // warning dialog and a false result. State changed before the throw stays changed.
            XmlDocument doc = new XmlDocument();
            // With no XmlResolver, the document's DTD and external entities are not fetched.
            doc.XmlResolver = null;

            try
            {
                doc.Load(fileName);
                XmlNode root = doc.DocumentElement;

                if (root == null)
                {
                    throw new Exception();
                }
                if (!root.Name.Equals("DSPsound"))
                {
                    throw new Exception();
                }

                // The saved category and sound names are selected first, and their Order values
                // are stored in PatchInfo as the current category and sound.
                m_categoryManager.SetCurrentSelectCategoryName(root.SelectNodes("category")[0].Attributes["name"].Value);
                m_categoryManager.CurrentSelectSoundName = root.SelectNodes("sound")[0].Attributes["name"].Value;
                m_categoryImageManager.CurrentSelectName = m_categoryManager.CurrentSelectCategoryName;
                m_soundImageManager.CurrentSelectName = m_categoryManager.CurrentSelectSoundName;
                PatchInfo.CurrentCategory = m_categoryManager.CategoryOrder;
                PatchInfo.CurrentSound = m_categoryManager.SelectedSoundData.Order;
                SimulationScrollForLoadPath();
                m_categoryImageManager.SetCurrentDrawNormalImages(false);
                m_soundImageManager.SetCurrentDrawNormalImages();

                // The file's sound name is applied again after the scrolling and image resets
                // above, so both managers end up on the saved sound.
                m_categoryManager.CurrentSelectSoundName = root.SelectNodes("sound")[0].Attributes["name"].Value;
                m_soundImageManager.CurrentSelectName = m_categoryManager.CurrentSelectSoundName;

                m_systemMenuManager.IsSelectedSound = true;

                m_animationManager.SetAnimation(m_categoryManager.CurrentSelectSoundName, m_categoryManager.SelectedSoundData.AnimationData);
                // The patch is loaded but not started; it plays only on the next SystemPlay.
                m_patch = m_synthManager.LoadPatch(m_categoryManager.SelectedSoundData.Synth, m_categoryManager.SelectedSoundData.Data);
                // The old sliders are removed before the new ones are built and added.
                this.Controls.Clear();
                AddControls(m_categoryManager.SelectedCategorySigunatureColors.Main, m_categoryManager.SelectedCategorySigunatureColors.RandomRange, m_categoryManager.SelectedCategorySigunatureColors.SelectedTextColor, m_categoryManager.SelectedCategorySigunatureColors.UnselectedTextColor);
                // For each new slider, the params are searched by name; a slider with no matching
                // param keeps its default. These numbers are parsed with the current culture, the
                // same culture SavePatch used when writing them.
                foreach (NorvevikRandomRangeSlider control in m_controlManger.GetControls(m_soundImageManager.CurrentSelectName))
                {
                    XmlNodeList xmlList = root.SelectNodes("param");
                    for (int i = 0; i < xmlList.Count; i++)
                    {
                        if (control.MRRS_Name == xmlList[i].Attributes["name"].Value)
                        {
                            control.ValueParameter.GetCurrentPosition(float.Parse(xmlList[i].Attributes["value"].Value), false);
                            control.ValueParameter.CurrentRandomRangeRightPosition = float.Parse(xmlList[i].Attributes["randomMax"].Value);
                            control.ValueParameter.CurrentRandomRangeLeftPosition = float.Parse(xmlList[i].Attributes["randomMin"].Value);
                        }
                    }
                    // The thumb is moved to the restored value before the slider is added, and the
                    // random range is applied once the slider is in Controls.
                    control.ResetThumbPosition();
                    this.Controls.Add(control);
                    control.SetRandomRange(control.ValueParameter.CurrentRandomRangeLeftPosition, control.ValueParameter.CurrentRandomRangeRightPosition);
                }
            }
            catch (Exception)
            {
                ConfirmWindow confirmWindow = new ConfirmWindow("XMLファイル読み込みエラー: " + fileName + ". 編集を行なった場合、有効なXMLファイルであるかを確認してください。", ConfirmWindow.ConfirmWindowButtons.OK);
                confirmWindow.Size = new Size(300, 100);
                DropShadowForm errorForm = new DropShadowForm(DropShadowForm.MessageType.Warning, confirmWindow, "エラー");
                errorForm.ShowDialog();
                return false;
            }

            return true;
        }

        [NorvevikSystemEvent("SavePatch")]
        private void SystemSavePatch()
        {
            m_saveFileDialog.DefaultExt = "dspSound";
            m_saveFileDialog.Filter = "DSP Anime ファイル|*.dspSound|全てのファイル|*.*";
            m_saveFileDialog.Title = "DSP Anime ファイルを保存";
            m_saveFileDialog.FileName = PatchInfo.GetDefaultNameFileName();
            m_saveFileDialog.CheckFileExists = false;
            if (m_lastSavedSoundFolder != "")
            {
                m_saveFileDialog.InitialDirectory = m_lastSavedSoundFolder;
            }
            else
            {
                m_saveFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }

            if (m_saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                m_lastSavedSoundFolder = Path.GetDirectoryName(m_saveFileDialog.FileName);
                SavePatch(m_saveFileDialog.FileName);
            }
        }

        /// <summary>
        /// Writes UTF-16 XML indented by four spaces. The root is DSPsound with a software
        /// attribute, followed by one category and one sound element with name attributes, then one
        /// param element per slider of the current sound holding its value and random range. Any
        /// exception shows a warning dialog, and the caller is not told about it.
        /// </summary>
        private void SavePatch(string fileName)
        {
            XmlTextWriter writer = null;

            try
            {
                writer = new XmlTextWriter(fileName, Encoding.Unicode);
                writer.Formatting = Formatting.Indented;
                writer.Indentation = 4;
                writer.WriteStartDocument();
                writer.WriteComment("DSP Anime Sound File - (c) Example Works 2013");

                writer.WriteStartElement("DSPsound");
                writer.WriteAttributeString("software", "DSP Anime");

                writer.WriteStartElement("category");
                writer.WriteAttributeString("name", m_categoryImageManager.CurrentSelectName);
                writer.WriteEndElement();

                writer.WriteStartElement("sound");
                writer.WriteAttributeString("name", m_soundImageManager.CurrentSelectName);
                writer.WriteEndElement();

                foreach (NorvevikRandomRangeSlider control in m_controlManger.GetControls(m_soundImageManager.CurrentSelectName))
                {
                    writer.WriteStartElement("param");
                    writer.WriteAttributeString("name", control.ValueParameter.Name);
                    // Numbers are written with the current culture's ToString, which matches
                    // float.Parse in LoadPatch when the file is read under the same locale.
                    writer.WriteAttributeString("value", control.ValueParameter.CurrentPostion.ToString());
                    writer.WriteAttributeString("randomMin", control.ValueParameter.CurrentRandomRangeLeftPosition.ToString());
                    writer.WriteAttributeString("randomMax", control.ValueParameter.CurrentRandomRangeRightPosition.ToString());
                    writer.WriteEndElement();
                }

                writer.WriteEndElement();
                writer.WriteEndDocument();
                writer.Close();
            }
            catch
            {
                ConfirmWindow confirmWindow = new ConfirmWindow("ファイルを書き込めませんでした: " + fileName + ". ファイルが読み取り専用でないこととファイルにアクセスできることを確認してください。", ConfirmWindow.ConfirmWindowButtons.OK);
                confirmWindow.Size = new Size(300, 100);
                DropShadowForm errorForm = new DropShadowForm(DropShadowForm.MessageType.Warning, confirmWindow, "エラー");
                errorForm.ShowDialog();
            }
        }

        [NorvevikSystemEvent("ExportAudio")]
        private void SystemExportAudio()
        {
            // Without a patch there is nothing to export. Otherwise playback and animation are
            // stopped first, because Render drives the same patch.
            if (m_patch == null)
            {
                return;
            }
            StopPreviousPatch();
            KeyOff();
            m_animationManager.Stop();


            m_saveFileDialog.Filter = "AIFF ファイル (*.aif)|*.aif|FLAC ファイル (*.flac)|*.flac|MP3 ファイル (*.mp3)|*.mp3|OGG/Vorbis ファイル (*.ogg)|*.ogg|WAVE ファイル (*.wav)|*.wav|RAW ファイル (*.raw)|*.raw";
            // FilterIndex is 1-based, so 5 preselects the WAVE entry, which is the fifth entry in
            // the filter list.
            m_saveFileDialog.FilterIndex = 5;
            m_saveFileDialog.Title = "オーディオファイルを保存";
            m_saveFileDialog.FileName = PatchInfo.GetDefaultNameFileName();
            m_saveFileDialog.CheckFileExists = false;
            if (m_lastSavedAudioFolder != "")
            {
                m_saveFileDialog.InitialDirectory = m_lastSavedAudioFolder;
            }
            else
            {
                m_saveFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }
            if (m_saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                this.Cursor = Cursors.WaitCursor;
                m_lastSavedAudioFolder = Path.GetDirectoryName(m_saveFileDialog.FileName);
                // Writes one file when a single variation is set, or when variations are meant for
                // game export only. Otherwise NumVariations files are rendered, each after
                // re-reading the sliders, so with Random pressed every file gets fresh random
                // steps.
                if (Program.Settings.NumVariations == 1 || Program.Settings.VariationsForGameExportOnly)
                {
                    GetPatchMetaParametersFromGUI();
                    AudioFile audio = Render();
                    bool winl;
                    AudioUtils.PutAudioData(m_saveFileDialog.FileName, audio, null, out winl);
                }
                else
                {

                    for (int i = 0; i < Program.Settings.NumVariations; ++i)
                    {
                        GetPatchMetaParametersFromGUI();

                        int j = (i + 1);
                        // A two-digit number is added before the extension: "C:\out\hit.wav" with
                        // i = 0 gives "C:\out\hit_01.wav", and i = 9 gives "hit_10.wav".
                        string fName = $@"{Path.GetDirectoryName(m_saveFileDialog.FileName)}{Path.DirectorySeparatorChar}{Path.GetFileNameWithoutExtension(m_saveFileDialog.FileName)}_{j.ToString("00")}{Path.GetExtension(m_saveFileDialog.FileName)}";
                        AudioFile audio = Render();
                        bool winl;
                        AudioUtils.PutAudioData(fName, audio, null, out winl);
                    }
                }
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// エフェクトをパッチに適応させ、可聴化します。
        /// </summary>
        /// <returns></returns>
        private AudioFile Render()
        {
            // Renders the patch offline. The engine is switched into rendering mode, the patch is
            // initialised, one voice is started at velocity 1.0 and pitch 0.0, and m_patch.Render
            // returns the samples. Apart from StopPreviousPatch, none of these steps takes the
            // engine lock.
            StopPreviousPatch();
            Program.Engine.Rendering = true;
            Program.Engine.Patch = m_patch;
            m_patch.Init();
            StartVoiceParams startStruct = new StartVoiceParams();
            startStruct.StartParameters.Add("Velocity", 1.0f);
            startStruct.StartParameters.Add("Pitch", 0.0f);
            m_patch.StartVoice(0, startStruct);
            float[] audioData = m_patch.Render();

            // Peak normalisation divides every sample by the largest absolute value, so [0.5,
            // -0.25] becomes [1.0, -0.5]. All-zero output is left as it is, which avoids dividing
            // by zero.
            float max = 0;
            for (int i = 0; i < audioData.Length; ++i)
            {
                if (Math.Abs(audioData[i]) > max)
                {
                    max = Math.Abs(audioData[i]);
                }
            }
            if (max > 0)
            {
                for (int i = 0; i < audioData.Length; ++i)
                {
                    audioData[i] /= max;
                }
            }

            // Afterwards the patch is stopped again and the engine leaves rendering mode, so live
            // playback needs a new StartPatch.
            StopPreviousPatch();
            Program.Engine.Rendering = false;
            // Two interleaved channels are assumed, so Frames is half the sample count: 88200
            // floats give 44100 frames. Signed16 is the bit depth asked of the written file, and
            // the sample rate comes from the engine.
            AudioFile audio = new AudioFile()
            {
                Frames = (uint)audioData.Length / 2,
                Data = audioData,
                BitDepth = AudioFile.BitDepthType.Signed16,
                Channels = 2,
                SampleRate = (uint)Program.Engine.SampleRate
            };

            return audio;
        }

        [NorvevikSystemEvent("ExportGame")]
        private void SystemExportGame()
        {
            // Shows the options form for the exporter chosen in settings. Cancel aborts before any
            // rendering. Every case except the last also takes the editor executable path from
            // settings.
            if (m_patch == null)
            {
                return;
            }
            StopPreviousPatch();
            KeyOff();
            m_animationManager.Stop();
            // If the setting matches none of the cases, opts stays null and is passed to the
            // exporter as null.
            Options opts = null;
            switch (Program.Settings.DefaultExporter)
            {
                case Settings.Exporter.ADX2:
                    {
                        var form = new ADX2Control();
                        var resultForm = new DropShadowForm(DropShadowForm.MessageType.ExportGame, form, "ADX2 エクスポート");
                        var res = resultForm.ShowDialog();
                        if (res == DialogResult.Cancel) return;
                        opts = form.Options;
                        opts.EditorPath = Program.Settings.ADX2Executable;
                    }
                    break;
                case Settings.Exporter.FMOD:
                    {
                        var form = new FMODControl();
                        var resultForm = new DropShadowForm(DropShadowForm.MessageType.ExportGame, form, "FMOD エクスポート");
                        var res = resultForm.ShowDialog();
                        if (res == DialogResult.Cancel) return;
                        opts = form.Options;
                        opts.EditorPath = Program.Settings.FMODExecutable;
                    }
                    break;
                case Settings.Exporter.Wwise:
                    {
                        var form = new WwiseControl();
                        var resultForm = new DropShadowForm(DropShadowForm.MessageType.ExportGame, form, "Wwise エクスポート");
                        var res = resultForm.ShowDialog();
                        if (res == DialogResult.Cancel) return;
                        opts = form.Options;
                        opts.EditorPath = Program.Settings.WwiseExecutable;
                    }
                    break;
                case Settings.Exporter.GameMaker:
                    {
                        var form = new GameMakerControl();
                        var resultForm = new DropShadowForm(DropShadowForm.MessageType.ExportGame, form, "GameMaker エクスポート");
                        var res = resultForm.ShowDialog();
                        if (res == DialogResult.Cancel) return;
                        opts = form.Options;
                        opts.EditorPath = Program.Settings.GameMakerExecutable;
                    }
                    break;
                case Settings.Exporter.Unity:
                    {
                        var form = new UnityControl();
                        var resultForm = new DropShadowForm(DropShadowForm.MessageType.ExportGame, form, "Unity エクスポート");
                        var res = resultForm.ShowDialog();
                        if (res == DialogResult.Cancel) return;
                        opts = form.Options;
                    }
                    break;
            }

            this.Cursor = Cursors.WaitCursor;
            // NumVariations files are rendered into the temp folder, named from the default name
            // plus a two-digit number, such as "name_01.wav". Each render re-reads the sliders
            // first, so the random steps differ between files.
            string[] files = new string[Program.Settings.NumVariations];
            for (int i = 0; i < Program.Settings.NumVariations; ++i)
            {
                GetPatchMetaParametersFromGUI();
                // GetTempFileName only supplies the temp folder; the file name itself is replaced
                // just below.
                string tmpFname = Path.GetTempFileName();
                int j = (i + 1);
                // The GameMaker exporter setting takes the EN variant of the default name; every
                // other setting takes the plain default name.
                if (Program.Settings.DefaultExporter == Settings.Exporter.GameMaker)
                {
                    tmpFname = $@"{Path.GetDirectoryName(tmpFname)}{Path.DirectorySeparatorChar}{PatchInfo.GetDefaultNameFileNameEN()}_{j.ToString("00")}.wav";
                } else
                {
                    tmpFname = $@"{Path.GetDirectoryName(tmpFname)}{Path.DirectorySeparatorChar}{PatchInfo.GetDefaultNameFileName()}_{j.ToString("00")}.wav";
                }
                bool winl;
                AudioFile audio = Render();
                AudioUtils.PutAudioData(tmpFname, audio, null, out winl);
                files[i] = tmpFname;
            }
            this.Cursor = Cursors.Default;

            string resultInfo = "";
            // All rendered files go to the exporter in one call, together with the chosen options.
            AudioExporter.Export(files, opts, out resultInfo);
        }

        /// <summary>
        /// 設定画面を開き編集して保存します
        /// </summary>
        private void EditSettings()
        {
            // Opens the settings dialog modally. Afterwards the open and export dialogs start
            // again from the default folders in settings, while the patch save folder keeps its
            // last value.
            SettingsControl settingsControl = new SettingsControl();
            DropShadowForm infoForm = new DropShadowForm(DropShadowForm.MessageType.Setting, settingsControl, "設定");

            infoForm.ShowDialog();
            m_lastOpenSoundFolder = Program.Settings.DefaultSoundFolder;
            m_lastSavedAudioFolder = Program.Settings.DefaultAudioFilesFolder;
        }

        //システムメニューイベント
        [NorvevikSystemEvent("Setting")]
        private void SystemInfo()
        {
            EditSettings();
        }

        [NorvevikSystemEvent("ExportSoft")]
        private void SystemExportSoft()
        {
            if (m_patch == null)
            {
                return;
            }
            StopPreviousPatch();
            KeyOff();
            m_animationManager.Stop();
            LaunchAudioEditor();
        }

        private void LaunchAudioEditor()
        {
            // Two checks run before any rendering: an editor must be set, and it must exist on
            // disk. Otherwise a warning is shown and nothing is rendered.
            if (Program.Settings.SampleEditor == "")
            {
                ConfirmWindow confirmWindow = new ConfirmWindow("設定ウィンドウでサウンドエディタを指定してください。", ConfirmWindow.ConfirmWindowButtons.OK);
                confirmWindow.Size = new Size(300, 100);
                DropShadowForm errorForm = new DropShadowForm(DropShadowForm.MessageType.Warning, confirmWindow, "エラー");
                errorForm.ShowDialog();
                return;
            }

            if (!File.Exists(Program.Settings.SampleEditor))
            {
                ConfirmWindow confirmWindow = new ConfirmWindow("指定されたサウンドエディタが見つかりませんでした。", ConfirmWindow.ConfirmWindowButtons.OK);
                confirmWindow.Size = new Size(300, 100);
                DropShadowForm errorForm = new DropShadowForm(DropShadowForm.MessageType.Warning, confirmWindow, "エラー");
                errorForm.ShowDialog();
                return;
            }

            GetPatchMetaParametersFromGUI();
            // Only the temp folder is used from GetTempFileName. The WAV file is written there
            // under the default name.
            string fileName = Path.GetTempFileName();
            fileName = Path.GetDirectoryName(fileName) + Path.DirectorySeparatorChar + PatchInfo.GetDefaultNameFileName() + ".wav";
            AudioFile audio = Render();
            bool winl;
            AudioUtils.PutAudioData(fileName, audio, null, out winl);

            ProcessStartInfo info = new ProcessStartInfo();
            info.FileName = Program.Settings.SampleEditor;
            // The path is quoted so that a path containing spaces reaches the editor as one
            // argument.
            info.Arguments = "\"" + fileName + "\"";
            try
            {
                Process.Start(info);
            }
            catch (Exception)
            {
                ConfirmWindow confirmWindow = new ConfirmWindow("サウンドエディタを実行できませんでした。", ConfirmWindow.ConfirmWindowButtons.OK);
                confirmWindow.Size = new Size(300, 100);
                DropShadowForm errorForm = new DropShadowForm(DropShadowForm.MessageType.Warning, confirmWindow, "エラー");
                errorForm.ShowDialog();
            }
        }

        /// <summary>
        /// 現在ロード中のパッチを再生します。
        /// </summary>
        [NorvevikSystemEvent("Play")]
        private void SystemPlay()
        {
            // Ctrl plus a Play click from the system menu stops playback instead of restarting it,
            // and clears the click flag. Otherwise, with a sound selected, the slider values are
            // applied, the patch restarts from the beginning, one voice starts and the animation
            // runs.
            if (m_bPressCtrl && m_bPlayEventFromPlayButtonClick)
            {
                StopPreviousPatch();
                KeyOff();
                m_animationManager.Stop();
                m_bPlayEventFromPlayButtonClick = false;
                return;
            }
            if (m_systemMenuManager.IsSelectedSound)
            {
                GetPatchMetaParametersFromGUI();
                StartPatch(m_patch);
                KeyOn();
                m_animationManager.Start();
            }
        }

        /// <summary>
        /// プログラム上でのSynthパラメータを、GUIで決められた値に適応させます
        /// </summary>
        private void GetPatchMetaParametersFromGUI()
        {
            // Writes each slider's step into the patch by name. With Random pressed, a random step
            // is drawn from the slider's range. If GetRandomStep returns int.MaxValue, no step was
            // drawn and the current step is used. The thumb is then moved to show the chosen
            // value.
            foreach (var control in this.Controls)
            {
                var childControl = control as NorvevikRandomRangeSlider;
                if (childControl != null)
                {
                    int value = childControl.ValueParameter.CurrentStep;
                    if (m_systemMenuManager.IsRandomPressed)
                    {
                        m_patch.GetParameter(childControl.ValueParameter.Name);
                        value = childControl.ValueParameter.GetRandomStep(m_random);
                        if (value == int.MaxValue)
                        {
                            value = childControl.ValueParameter.CurrentStep;
                        }
                        childControl.ValueParameter.SetRandomRangeThumbPosition(value);
                        childControl.ResetThumbPosition();
                    }
                    m_patch.SetMetaParameter(childControl.ValueParameter.Name, value);
                }
            }
        }

        /// <summary>
        /// システムイベント通知(ランダム再生)を受け付け、ランダムボタンの押下状態を変更させた上で、システムメニューを再描画します。
        /// </summary>
        [NorvevikSystemEvent("Random")]
        private void SystemRandom()
        {
            // Only redraws. The Ctrl+R path flips IsRandomPressed before calling this.
            DrawForm();
        }

        /// <summary>
        /// システムイベント通知(最小化)を受け付け、ウィンドウを最小化させます。
        /// </summary>
        [NorvevikSystemEvent("Minimize")]
        private void SystemMinimize()
        {
            // The focused slider's name is kept so that MainForm_Resize can give focus back on
            // restore. The system menu manager is reset before the redraw.
            foreach (var control in this.Controls)
            {
                var childControl = control as NorvevikRandomRangeSlider;
                if (childControl != null)
                {
                    if (childControl.Focused)
                    {
                        m_beforeMinimizeFucusedName = childControl.MRRS_Name;
                    }
                }
            }
            WindowState = FormWindowState.Minimized;
            m_systemMenuManager.Reset();
            DrawForm();
        }

        /// <summary>
        /// システムイベント通知(右上スクロール)を受け付け、スクロール制御クラスで、スクロールの方向を右上に変更した上で、システムメニューの再描画を指示します。
        /// </summary>
        [NorvevikSystemEvent("ScrollUp")]
        private void SystemScrollUp()
        {
            // Up maps to ScrollingCategory(false), which is the Decrement direction.
            ScrollingCategory(false);
            DrawForm();
        }

        /// <summary>
        /// システムイベント通知(左下スクロール)を受け付け、スクロール制御クラスで、スクロールの方向を左下に変更した上で、システムメニューの再描画を指示します。
        /// </summary>
        [NorvevikSystemEvent("ScrollDown")]
        private void SystemScrollDown()
        {
            // Down maps to ScrollingCategory(true), which is the Increment direction.
            ScrollingCategory(true);
            DrawForm();
        }

        /// <summary>
        /// システムイベント通知(左下スクロール)を受け付け、スクロール制御クラスで、スクロールの方向を左下に変更した上で、システムメニューの再描画を指示します。
        /// </summary>
        [NorvevikSystemEvent("ScrollLeft")]
        private void SystemScrollLeft()
        {
            // Left maps to ScrollingSound(false), which is the Increment direction.
            ScrollingSound(false);
            DrawForm();
        }

        /// <summary>
        /// システムイベント通知(右上スクロール)を受け付け、スクロール制御クラスで、スクロールの方向を右上に変更した上で、システムメニューの再描画を指示します。
        /// </summary>
        [NorvevikSystemEvent("ScrollRight")]
        private void SystemScrollRight()
        {
            // Right maps to ScrollingSound(true), which is the Decrement direction.
            ScrollingSound(true);
            DrawForm();
        }

        /// <summary>
        /// システムイベント通知(ランダム)を受け付け、Patch中の、MRRS型コントロール値を、ランダムで決定した値に換装させ、画像を再描画します。
        /// </summary>
        [NorvevikSystemEvent("Switch")]
        private void SystemRandomAll()
        {
            // Calls RandomRangeAll on each slider's value parameter, then redraws. The patch
            // itself changes only when GetPatchMetaParametersFromGUI next runs.
            foreach (var control in this.Controls)
            {
                var childControl = control as NorvevikRandomRangeSlider;
                if (childControl != null)
                {
                    childControl.ValueParameter.RandomRangeAll();
                }
            }
            DrawForm();
        }

        /// <summary>
        /// システムイベント通知(オート再生)を受け付け、システムメニュー上のオートボタンの押下状態を、逆の状態に置き換え、再描画を指示します。
        /// </summary>
        [NorvevikSystemEvent("Auto")]
        private void SystemAutoPlay()
        {
            // Only toggles the flag. While it is on, releasing a slider calls SystemPlay through
            // MRRS_MouseUp.
            m_systemMenuManager.IsAutoPlay = !m_systemMenuManager.IsAutoPlay;
            DrawForm();
        }

        /// <summary>
        /// システムイベント通知(パラメータリセット)を受け付け、Patch中の、MRRS型コントロール値を、初期値に戻し、再描画を指示します。
        /// </summary>
        [NorvevikSystemEvent("ResetParameter")]
        private void SystemResetParameter()
        {
            // Resets each slider's value and thumb, then redraws once. As with the other slider
            // actions, the patch picks up the new values on the next
            // GetPatchMetaParametersFromGUI.
            foreach (var control in this.Controls)
            {
                var childControl = control as NorvevikRandomRangeSlider;
                if (childControl != null)
                {
                    childControl.ValueParameter.ResetParameter();
                    childControl.ResetThumbPosition();
                }
            }
            DrawForm();
        }

        [NorvevikSystemEvent("Cylerel")]
        private void SystemCylerel()
        {
            // Shown modally, so the main form waits until the about form closes.
            AboutForm info = new AboutForm();
            info.ShowDialog();
        }

        /// <summary>
        /// スライダーのマウスアップイベントを受け取り、再描画を指示します
        /// </summary>
        private void MRRS_MouseUp()
        {
            // With auto play on, every slider release plays the sound with the new values.
            if (m_systemMenuManager.IsAutoPlay)
            {
                SystemPlay();
            }
            DrawForm();
        }

        /// <summary>
        /// スライダーに更新があったことを受け取り、再描画を指示します。
        /// </summary>
        /// <param name="e">どのスライダーが更新されたかを格納するクラス</param>
        private void MRRS_SliderUpdate(SliderUpdateEventArgs e)
        {
            MRRSValueParameter valueParameter = e.Parameter;
            // Each slider update redraws the whole layered frame.
            DrawForm();
        }

        /// <summary>
        /// 初期化処理を記述します
        /// </summary>
        private void MainForm_Load(object sender, EventArgs e)
        {
            // Setup runs in this order: settings, saved window place, system menu manager (before
            // its events are registered), background and ClickableManager (before the image
            // managers read its size lists), font (before any slider is built), category manager
            // and add-ons, image managers, scroll flags, animation and control managers, then the
            // startup file. Any exception shows its text and closes the form.
            try
            {
                Program.Settings.Read();

                m_lastOpenSoundFolder = Program.Settings.DefaultSoundFolder;
                m_lastSavedSoundFolder = Program.Settings.DefaultSoundFolder;
                m_lastSavedAudioFolder = Program.Settings.DefaultAudioFilesFolder;

                // The saved rectangle is used only if it overlaps some screen's working area. If
                // it overlaps none, for example after a monitor was removed, HasLastPosition is
                // cleared and the form keeps its centred start.
                if (Program.Settings.HasLastPosition)
                {
                    Screen[] allScreens = Screen.AllScreens;
                    bool placeInOnScreen = false;
                    foreach (Screen screen in allScreens)
                    {
                        if (screen.WorkingArea.IntersectsWith(Program.Settings.LastPosition))
                        {
                            this.Left = Program.Settings.LastPosition.Left;
                            this.Top = Program.Settings.LastPosition.Top;
                            this.Width = Program.Settings.LastPosition.Width;
                            this.Height = Program.Settings.LastPosition.Height;
                            // Mono centers a CenterScreen form after Load; Manual keeps this place.
                            this.StartPosition = FormStartPosition.Manual;
                            placeInOnScreen = true;
                            break;
                        }
                    }
                    if (!placeInOnScreen)
                    {
                        Program.Settings.HasLastPosition = false;
                    }
                }

                if (Program.Settings.WasMaximized)
                {
                    WindowState = FormWindowState.Maximized;
                }

                m_systemMenuManager = new SystemMenuManager(GetType());

                SetWindowBackground();
                LoadFont();

                AddSystemMenuEvent();

                m_categoryManager = new CategoryManager();
                GetCategoriesFromAddOns();
                m_categoryImageManager = new CategoryImageManager();
                m_categoryImageManager.SetImagesList(m_categoryManager.GetDisplayingCategoryImages());
                m_categoryImageManager.GetDrawPositionList(GetType(), "SelectImagePosition.Category.", m_clickableManager.CategoryMaskImageSizeList);
                m_categoryImageManager.SetCurrentDrawNormalImages(true);
                m_soundImageManager = new SoundImageMangaer(GetType());
                m_soundImageManager.SetImagesList(m_categoryManager.GetDisplayingSoundImages());
                m_soundImageManager.GetDrawPositionList(GetType(), "SelectImagePosition.Sound.", m_clickableManager.SoundMaslImageSizeList);
                m_soundImageManager.SetCurrentDrawNormalImages();

                m_systemMenuManager.IsCategoryScrolling = m_categoryManager.Scrolling.CheckFlag(ScrollManager.KindOfScrolling.Category, ScrollManager.ScrollFlags.CanScrolling);
                m_systemMenuManager.IsCategoryScrollingUp = m_categoryManager.Scrolling.CheckFlag(ScrollManager.KindOfScrolling.Category, ScrollManager.ScrollDirection.Decrement);
                m_systemMenuManager.IsCategoryScrollingDown = m_categoryManager.Scrolling.CheckFlag(ScrollManager.KindOfScrolling.Category, ScrollManager.ScrollDirection.Increment);
                m_systemMenuManager.IsSoundScrolling = m_categoryManager.Scrolling.CheckFlag(ScrollManager.KindOfScrolling.Sound, ScrollManager.ScrollFlags.CanScrolling);
                m_systemMenuManager.IsSoundScrollingLeft = m_categoryManager.Scrolling.CheckFlag(ScrollManager.KindOfScrolling.Sound, ScrollManager.ScrollDirection.Increment);
                m_systemMenuManager.IsSoundScrollingRight = m_categoryManager.Scrolling.CheckFlag(ScrollManager.KindOfScrolling.Sound, ScrollManager.ScrollDirection.Decrement);
                // The animation manager redraws its frames by calling DrawForm back.
                m_animationManager = new AnimationManager(16, new AnimationManager.DrawFormEventHandler(DrawForm));
                m_controlManger = new ControlManager();
                // The wheel handler is hooked here, after the managers it uses exist.
                MouseWheel += new MouseEventHandler(MainForm_MouseWheel);

                // A file given on the command line is loaded only now, when every manager exists.
                // The load result is stored in IsLoadedPatch.
                if (this.m_startUpPathOfDPSSOUND != null)
                {
                    m_systemMenuManager.IsLoadedPatch = LoadPatch(this.m_startUpPathOfDPSSOUND);
                    DrawForm();
                }

                DrawForm();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
                this.Close();
            }
        }

        protected override void WndProc(ref Message m)
        {
            // Handles WM_SYSCOMMAND with SC_MINIMIZE (0xF020) or SC_MAXIMIZE (0xF030). The normal
            // bounds are saved just before the state changes, because MainForm_FormClosing saves
            // the position only when the window is Normal.
            if (m.Msg == 0x0112)
            {
                if (m.WParam == new System.IntPtr(0xF020) ||
                    m.WParam == new System.IntPtr(0xF030))
                {
                    Program.Settings.LastPosition = new Rectangle(Left, Top, Width, Height);
                    Program.Settings.HasLastPosition = true;
                }
            }
            base.WndProc(ref m);
        }

        /// <summary>
        /// マウスホイールイベントを処理する処理を記述します
        /// </summary>
        private void MainForm_MouseWheel(object sender, MouseEventArgs e)
        {
            // Ctrl+wheel scrolls the sounds and the plain wheel scrolls the categories. A positive
            // delta, rolling away from the user, goes left or up. A zero delta does nothing.
            if (m_bPressCtrl)
            {
                if (Math.Sign(e.Delta) == 1)
                {
                    SystemScrollLeft();
                }
                else if (Math.Sign(e.Delta) == -1)
                {
                    SystemScrollRight();
                }
            }
            else
            {
                if (Math.Sign(e.Delta) == 1)
                {
                    SystemScrollUp();
                }
                else if (Math.Sign(e.Delta) == -1)
                {
                    SystemScrollDown();
                }
            }
        }

        /// <summary>
        /// プログラムが終了する直前に行う処理を記述します
        /// </summary>
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The collection is disposed before the font memory behind it is freed, and the
            // pointer is zeroed afterwards. Then the animation and the engine are stopped.
            m_privateFontCollection.Dispose();
            Marshal.FreeCoTaskMem(m_fontMemory);
            m_fontMemory = IntPtr.Zero;
            m_animationManager.SafeClosing();

            // audio end

            Program.Engine.Stop();

            // Bounds are saved here only in the Normal state. For a minimised or maximised window,
            // the bounds that WndProc stored stay in place.
            if (WindowState == FormWindowState.Normal)
            {
                Program.Settings.LastPosition = new Rectangle(Left, Top, Width, Height);
                Program.Settings.HasLastPosition = true;
            }

            Program.Settings.WasMinimized = WindowState == FormWindowState.Minimized;
            Program.Settings.WasMaximized = WindowState == FormWindowState.Maximized;

            // Settings are written on every close, including a close that follows a licensing
            // failure.
            Program.Settings.Write();
        }

        /// <summary>
        /// マウスクリック中のイベント処理
        /// </summary>
        private void MainForm_MouseClick(object sender, MouseEventArgs e)
        {
            // The mask colour at the click picks the region: Red for category tiles and Green for
            // sound tiles. Blue, the system menu, is handled on mouse down and up instead. Number
            // is the region's index within its colour.
            m_clickableManager.GetMaskColorOfPoint(e.X, e.Y);
            switch (m_clickableManager.MaskColor)
            {
                case Constants.MaskColor.Red:
                    {
                        // Choosing a category drops the current sound. The sound tiles are reset,
                        // the sliders and animation removed and the patch stopped, and the sound
                        // scroll buttons are read again after ResetSoundImages has reset the
                        // scroll.
                        m_categoryImageManager.SetCurrentSelectName(m_clickableManager.Number);
                        m_categoryManager.SetCurrentSelectCategoryName(m_clickableManager.Number);
                        PatchInfo.CurrentCategory = m_categoryManager.GetCurrentCategoryNumber(m_clickableManager.Number);
                        ResetSoundImages();

                        this.Controls.Clear();
                        m_animationManager.RemoveAnimation();
                        m_systemMenuManager.IsLoadedPatch = false;
                        StopPreviousPatch();
                        m_systemMenuManager.IsSoundScrolling = m_categoryManager.Scrolling.CheckFlag(ScrollManager.KindOfScrolling.Sound, ScrollManager.ScrollFlags.CanScrolling);
                        m_systemMenuManager.IsSoundScrollingLeft = m_categoryManager.Scrolling.CheckFlag(ScrollManager.KindOfScrolling.Sound, ScrollManager.ScrollDirection.Increment);
                        m_systemMenuManager.IsSoundScrollingRight = m_categoryManager.Scrolling.CheckFlag(ScrollManager.KindOfScrolling.Sound, ScrollManager.ScrollDirection.Decrement);
                        /// カーソルが重なっていればそのカテゴリを選択しているものとして、注記を選択状態の色に変更します
                        break;
                    }
                case Constants.MaskColor.Green:
                    {
                        m_soundImageManager.SetCurrentSelectName(m_clickableManager.Number);
                        // The sound is loaded only when the category manager accepts the number.
                        // The previous patch stops, the new patch comes from the synth manager,
                        // and the sliders and animation are rebuilt for it. The new patch is not
                        // started.
                        if (m_categoryManager.SetCurrentSelectSoundName(m_clickableManager.Number))
                        {
                            m_systemMenuManager.IsSelectedSound = true;
                            PatchInfo.CurrentSound = m_clickableManager.Number;
                            StopPreviousPatch();
                            m_patch = m_synthManager.LoadPatch(m_categoryManager.SelectedSoundData.Synth, m_categoryManager.SelectedSoundData.Data);
                            this.Controls.Clear();
                            AddControls(m_categoryManager.SelectedCategorySigunatureColors.Main, m_categoryManager.SelectedCategorySigunatureColors.RandomRange, m_categoryManager.SelectedCategorySigunatureColors.SelectedTextColor, m_categoryManager.SelectedCategorySigunatureColors.UnselectedTextColor);
                            foreach (NorvevikRandomRangeSlider control in m_controlManger.GetControls(m_categoryManager.CurrentSelectSoundName))
                            {
                                this.Controls.Add(control);
                            }
                            m_animationManager.Stop();
                            m_animationManager.SetAnimation(m_categoryManager.CurrentSelectSoundName, m_categoryManager.SelectedSoundData.AnimationData);
                            m_systemMenuManager.IsLoadedPatch = true;
                        }
                        /// カーソルが重なっていればそのサウンドを選択しているものとして、注記を選択状態の色に変更します
                        break;
                    }
                case Constants.MaskColor.Blue:
                    {
                        break;
                    }
                default:
                    break;
            }
            DrawForm();
        }

        /// <summary>
        /// マウスカーソル移動中のイベント処理
        /// </summary>
        private void MainForm_MouseMove(object sender, MouseEventArgs e)
        {
            m_clickableManager.GetMaskColorOfPoint(e.X, e.Y);
            // Number 0 means the cursor is over no region. Any other number updates the hover
            // state that matches the mask colour.
            if (m_clickableManager.Number != 0)
            {
                switch (m_clickableManager.MaskColor)
                {
                    case Constants.MaskColor.Red:
                        {
                            /// カーソルが重なっていればそのカテゴリを選択しているものとして、注記を選択状態の色に変更します
                            m_categoryImageManager.SetCurrentHoverName(m_clickableManager.Number);
                            break;
                        }
                    case Constants.MaskColor.Green:
                        {
                            /// カーソルが重なっていればそのサウンドを選択しているものとして、注記を選択状態の色に変更します
                            m_soundImageManager.SetCurrentHoverName(m_clickableManager.Number);
                            break;
                        }
                    case Constants.MaskColor.Blue:
                        {
                            m_systemMenuManager.SetHoverNumber(m_clickableManager.Number);
                            break;
                        }
                    default:
                        break;
                }
                // Redraws only when a hover target has changed, so movement inside one region
                // costs no frame.
                if (m_beforCategoryHoverNeme != m_categoryImageManager.CurrentHoverName ||
                    m_beforSoundHoverName != m_soundImageManager.CurrentHoverName ||
                    m_beforSystemHoverNumber != m_systemMenuManager.CurrentHoverNumber)
                {
                    m_beforCategoryHoverNeme = m_categoryImageManager.CurrentHoverName;
                    m_beforSoundHoverName = m_soundImageManager.CurrentHoverName;
                    m_beforSystemHoverNumber = m_systemMenuManager.CurrentHoverNumber;
                    DrawForm();
                }
            }
            else
            {
                m_categoryImageManager.ResetHoverName();
                m_soundImageManager.ResetHoverName();
                m_systemMenuManager.Reset();
                if (m_beforCategoryHoverNeme != m_categoryImageManager.CurrentHoverName ||
                    m_beforSoundHoverName != m_soundImageManager.CurrentHoverName ||
                    m_beforSystemHoverNumber != m_systemMenuManager.CurrentHoverNumber)
                {
                    m_beforCategoryHoverNeme = m_categoryImageManager.CurrentHoverName;
                    m_beforSoundHoverName = m_soundImageManager.CurrentHoverName;
                    m_beforSystemHoverNumber = m_systemMenuManager.CurrentHoverNumber;
                    DrawForm();
                }
            }

            // Drags the window. With the left button held after a press on the mask's transparent
            // 0,0,0,0 colour, the form moves by the cursor's offset from the press point. Pressed
            // at (100, 50) and now at (110, 45) gives Left + 10 and Top - 5. Because the form
            // moves with the cursor, e is near the press point again on the next move.
            if (e.Button == MouseButtons.Left && m_mouseDownPointColorFromMask == Color.FromArgb(0, 0, 0, 0))
            {
                Left += e.X - m_formLastPoint.X;
                Top += e.Y - m_formLastPoint.Y;
            }
        }

        /// <summary>
        /// マウスのボタンを押した際のイベント処理
        /// </summary>
        private void MainForm_MouseDown(object sender, MouseEventArgs e)
        {
            // A press on the system menu shows the button as pressed; the action itself runs only
            // on mouse-up. The mask colour, the captured form colour and the press point are then
            // stored for dragging.
            m_clickableManager.GetMaskColorOfPoint(e.X, e.Y);
            if (m_clickableManager.MaskColor == Constants.MaskColor.Blue)
            {
                m_systemMenuManager.SetSelectNumber(m_clickableManager.Number);
                DrawForm();
            }
            m_mouseDownPointColorFromMask = m_clickableManager.GetMaskColor(e.X, e.Y);
            // DrawToBitmap captures the form at full size so that the pixel under the cursor can
            // be read.
            Bitmap tempImage = new Bitmap(Width, Height);
            DrawToBitmap(tempImage, new Rectangle(0, 0, Width, Height));
            m_mouseDownPointColorFromFormCapture = tempImage.GetPixel(e.X, e.Y);
            tempImage.Dispose();
            m_formLastPoint = new Point(e.X, e.Y);
        }

        private void MainForm_MouseUp(object sender, MouseEventArgs e)
        {
            m_clickableManager.GetMaskColorOfPoint(e.X, e.Y);
            if (m_clickableManager.MaskColor == Constants.MaskColor.Blue)
            {
                // Set before the event runs so that SystemPlay can tell a menu click. It stays set
                // until SystemPlay's stop branch clears it.
                m_bPlayEventFromPlayButtonClick = true;
                m_systemMenuManager.ProcessSystemEvent();
                m_systemMenuManager.Reset();
                DrawForm();
            }
            // Checked after the event has run, so an Exit click leads straight to the
            // confirmation.
            if (m_bExit)
            {
                ConfirmClose();
            }
        }

        private void MainForm_KeyUp(object sender, KeyEventArgs e)
        {
            // Keys act on release. Because the designer sets KeyPreview, the form gets them even
            // while a slider has focus. The Ctrl state is refreshed here for the wheel and for
            // Play.
            m_bPressCtrl = e.Control;
            switch (e.KeyCode)
            {
                case Keys.Escape:
                    {
                        ConfirmClose();
                        break;
                    }
                case Keys.Space:
                    {
                        // Space plays. Ctrl+Space stops playback and animation when a sound is
                        // selected.
                        if (!e.Control)
                        {
                            SystemPlay();
                        }
                        else
                        {
                            if (m_systemMenuManager.IsSelectedSound)
                            {
                                StopPreviousPatch();
                                KeyOff();
                                m_animationManager.Stop();
                            }
                        }
                        DrawForm();
                        break;
                    }
                case Keys.PageUp:
                case Keys.PageDown:
                    {
                        // PageUp or PageDown changes the category, and with Ctrl the sound,
                        // scrolling one step at a time until the new selection is on screen. A
                        // category change clears the sound, sliders, animation and patch, as a
                        // click does. A sound change loads its patch and sliders without starting
                        // them.
                        if (!e.Control)
                        {
                            m_categoryManager.KeyboardSelectingCategory(e.KeyCode);
                            PatchInfo.CurrentCategory = m_categoryManager.CategoryOrder;
                            m_categoryImageManager.CurrentSelectName = m_categoryManager.CurrentSelectCategoryName;
                            // The loop ends only once the selected image is visible, so the new
                            // selection must be reachable by scrolling in the key's direction.
                            while (!m_categoryImageManager.CheckHasCurrentSelectImages())
                            {
                                if (e.KeyCode == Keys.PageUp)
                                {
                                    SystemScrollUp();
                                }
                                else if (e.KeyCode == Keys.PageDown)
                                {
                                    SystemScrollDown();
                                }
                            }
                            m_soundImageManager.SetImagesList(m_categoryManager.GetDisplayingSoundImages());
                            m_soundImageManager.SetCurrentDrawNormalImages();
                            m_systemMenuManager.IsSoundScrolling = m_categoryManager.Scrolling.CheckFlag(ScrollManager.KindOfScrolling.Sound, ScrollManager.ScrollFlags.CanScrolling);
                            m_systemMenuManager.IsSoundScrollingLeft = m_categoryManager.Scrolling.CheckFlag(ScrollManager.KindOfScrolling.Sound, ScrollManager.ScrollDirection.Increment);
                            m_systemMenuManager.IsSoundScrollingRight = m_categoryManager.Scrolling.CheckFlag(ScrollManager.KindOfScrolling.Sound, ScrollManager.ScrollDirection.Decrement);
                            m_soundImageManager.ResetSelectName();
                            m_categoryManager.SetEmptyToCurrentSelectSoundName();
                            this.m_categoryManager.Scrolling.ResetScroll(ScrollManager.KindOfScrolling.Sound);
                            m_systemMenuManager.IsSelectedSound = false;
                            this.Controls.Clear();
                            m_animationManager.RemoveAnimation();
                            m_systemMenuManager.IsLoadedPatch = false;
                            StopPreviousPatch();
                        }
                        else
                        {
                            m_categoryManager.KeyboardSelectingSound(e.KeyCode);
                            PatchInfo.CurrentSound = m_categoryManager.SelectedSoundData.Order;
                            m_soundImageManager.CurrentSelectName = m_categoryManager.CurrentSelectSoundName;
                            while (!m_soundImageManager.CheckHasCurrentSelectImages())
                            {
                                if (e.KeyCode == Keys.PageUp)
                                {
                                    ScrollingSound(true);
                                }
                                else
                                {
                                    ScrollingSound(false);
                                }
                            }
                            m_soundImageManager.SetCurrentDrawIllust();
                            m_systemMenuManager.IsSelectedSound = true;
                            StopPreviousPatch();
                            m_patch = m_synthManager.LoadPatch(m_categoryManager.SelectedSoundData.Synth, m_categoryManager.SelectedSoundData.Data);
                            this.Controls.Clear();
                            AddControls(m_categoryManager.SelectedCategorySigunatureColors.Main, m_categoryManager.SelectedCategorySigunatureColors.RandomRange, m_categoryManager.SelectedCategorySigunatureColors.SelectedTextColor, m_categoryManager.SelectedCategorySigunatureColors.UnselectedTextColor);
                            foreach (NorvevikRandomRangeSlider control in m_controlManger.GetControls(m_soundImageManager.CurrentSelectName))
                            {
                                this.Controls.Add(control);
                            }
                            m_animationManager.SetAnimation(m_categoryManager.CurrentSelectSoundName, m_categoryManager.SelectedSoundData.AnimationData);
                            m_systemMenuManager.IsLoadedPatch = true;
                        }
                        DrawForm();
                        break;
                    }
                case Keys.Tab:
                    {
                        DrawForm();
                        break;
                    }
                case Keys.R:
                    {
                        if (e.Control)
                        {
                            // Ctrl+R flips the Random toggle that GetPatchMetaParametersFromGUI
                            // reads.
                            m_systemMenuManager.IsRandomPressed = !m_systemMenuManager.IsRandomPressed;
                            SystemRandom();
                        }
                        break;
                    }
                case Keys.S:
                    {
                        if (e.Control)
                        {
                            SystemSavePatch();
                        }
                        break;
                    }
                case Keys.O:
                    {
                        if (e.Control)
                        {
                            SystemLoadPatch();
                            DrawForm();
                        }
                        break;
                    }
                case Keys.W:
                    {
                        if (e.Control)
                        {
                            SystemExportAudio();
                        }
                        break;
                    }
                case Keys.E:
                    {
                        if (e.Control)
                        {
                            SystemExportSoft();
                        }
                        break;
                    }
                case Keys.G:
                    {
                        if (e.Control)
                        {
                            SystemExportGame();
                        }
                        break;
                    }
                case Keys.I:
                    {
                        if (e.Control)
                        {
                            SystemInfo();
                        }
                        break;
                    }
                case Keys.A:
                    {
                        if (e.Control)
                        {
                            SystemAutoPlay();
                        }
                        break;
                    }
                case Keys.F:
                    {
                        if (e.Control)
                        {
                            SystemRandomAll();
                        }
                        break;
                    }
                case Keys.D:
                    {
                        if (e.Control)
                        {
                            SystemResetParameter();
                        }
                        break;
                    }
            }
        }

        private void MainForm_KeyDown(object sender, KeyEventArgs e)
        {
            // Keeps the Ctrl state current while keys are held down, before KeyUp arrives.
            m_bPressCtrl = e.Control;
        }

        /// <summary>
        /// マウスカーソルが画面外に外れた場合のイベント処理を記述します
        /// </summary>
        private void MainForm_MouseLeave(object sender, EventArgs e)
        {
            // Hover state and its baseline go back to their starting values, so the next entry
            // into any region causes a redraw.
            m_categoryImageManager.ResetHoverName();
            m_soundImageManager.ResetHoverName();
            m_systemMenuManager.Reset();
            m_beforCategoryHoverNeme = string.Empty;
            m_beforSoundHoverName = string.Empty;
            m_beforSystemHoverNumber = int.MaxValue;
            DrawForm();
        }

        /// <summary>
        /// 最小化から最大化へ移行する場合の処理を記述します。
        /// </summary>
        private void MainForm_Resize(object sender, EventArgs e)
        {
            // After a restore, focus returns to the slider that had it when the window was
            // minimised.
            foreach (var control in this.Controls)
            {
                var childControl = control as NorvevikRandomRangeSlider;
                if (childControl.MRRS_Name == m_beforeMinimizeFucusedName)
                {
                    childControl.Focus();
                }
            }
            // Resize also fires while MainForm_Load applies the saved bounds, before
            // SetWindowBackground has loaded m_workspaceBase, so the redraw waits until it exists.
            if (m_workspaceBase != null)
            {
                DrawForm();
            }
        }
        private void MainForm_Shown(object sender, EventArgs e)
        {
            // Licensing runs once the form is visible. On failure, the flag suppresses the exit
            // question and the form closes.
            if (Program.Licensing.ObtainLicense() != LicensingResult.Success)
            {
                m_wasLicenseError = true;
                this.Close();
                return;
            }
        }

        /// <summary>
        /// デバッグ用にランダムでサウンドを再生し禁忌の画像の切り替えを行います。
        /// この処理によって画面がちらついたりしないなどの動作検証を行います。
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]
        private void TestCallSystemEvent()
        {
            // Exists only in DEBUG builds, because calls to it are compiled away otherwise. It
            // loads a random file from the default sound folder 600 times, plays and redraws each
            // one, and pauses 600 ms between rounds. A stopwatch times the whole run, and every
            // file in that folder is treated as a sound file.
            Random randTest = new Random();
            string[] soundFiles = Directory.GetFiles(Program.Settings.DefaultSoundFolder);
            Stopwatch stopSound = new Stopwatch();

            stopSound.Start();
            for (int i = 0; i < 600; ++i)
            {
                LoadPatch(soundFiles[randTest.Next(soundFiles.Length - 1)]);

                SystemPlay();
                DrawForm();
                System.Threading.Thread.Sleep(600);
            }
            stopSound.Stop();
        }
    }
}

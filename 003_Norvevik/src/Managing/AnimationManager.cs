/*
 * Runs frame-based effects on one image for a form. SetAnimation turns each parameter object of an
 * AnimationData into an effect item by reflecting on its type name and properties, then saves a
 * copy of that list. Start runs a WinForms timer. Each tick advances a frame counter, applies
 * every effect whose frame window holds the current frame, and asks the form to redraw; the form
 * then calls DrawingAnime to paint the image. The image, its location and the draw flag are static
 * fields that the nested effect items change directly. Stop and Restert put back the saved state
 * through Reset.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using Norvevik.Data;

using WF = System.Windows.Forms;

namespace Norvevik.Managing
{
    /// <summary>
    /// One instance drives one animation at a time. SetAnimation must run with data before Start,
    /// because Start does nothing until a chain has been loaded.
    /// </summary>
    public class AnimationManager
    {
        #region DeleteGate

        /// <summary>
        /// Callback function of drawing form
        /// </summary>
        public delegate void DrawFormEventHandler();

        /// <summary>
        /// Signature of each effect step. An AnimationChainItem stores one of its own private
        /// effect methods in this form, and the copy constructor tells them apart by method name.
        /// </summary>
        private delegate void UpdateAnimationEventHandler();

        #endregion

        #region Private member variables

        /// <summary>
        /// A WinForms timer, so Tick is raised on the thread that runs the message loop, which is
        /// the same thread that paints the form.
        /// </summary>
        private WF.Timer m_animationTimer;
        /// <summary>
        /// Last frame of the run; once the counter reaches it, the tick handler calls Stop.
        /// </summary>
        private int m_numberOfFrame;
        /// <summary>
        /// Frames since the last Reset; the first tick after a reset makes it 1.
        /// </summary>
        private static int m_frameCount;
        /// <summary>
        /// Called after every tick and by Stop and RemoveAnimation, so the form repaints and calls
        /// DrawingAnime.
        /// </summary>
        private DrawFormEventHandler m_drawformEvent;

        /// <summary>
        /// Set only when SetAnimation received non-null data; Start does nothing while it is false.
        /// </summary>
        private bool m_bAnimation;
        /// <summary>
        /// Static, like the fields below, so the private effect methods of AnimationChainItem,
        /// which hold no reference to a manager, can read and write them; every AnimationManager
        /// shares these values. DrawingAnime checks this flag, and Blinking toggles it.
        /// </summary>
        private static bool m_bIsDrawAnimationImage;
        /// <summary>
        /// Image currently drawn; Fading replaces it each frame with a faded copy of
        /// m_originAnimationImage.
        /// </summary>
        private static Image m_animationImage;
        private static Image m_originAnimationImage;
        /// <summary>
        /// Starting point restored by Reset, and the fixed centre that Shaking offsets from.
        /// </summary>
        private static PointF m_initialDrawLocation;
        /// <summary>
        /// Where DrawingAnime puts the image's top-left corner; Moving and Shaking change it.
        /// </summary>
        private static PointF m_currentDrawLocation;
        private static Random m_random;

        /// <summary>
        /// Effects of the current run, whose items carry counters and alpha values that change as
        /// frames pass.
        /// </summary>
        private List<AnimationChainItem> m_animationChain;
        /// <summary>
        /// Untouched copy of the chain made in SetAnimation; Reset copies it again into
        /// m_animationChain for each new run.
        /// </summary>
        private List<AnimationChainItem> m_initAnimationChain;

        #endregion

        #region Public properties

        /// <summary>
        /// Passes straight through to the timer, and WinForms rejects an interval below 1 with an
        /// exception.
        /// </summary>
        public int IntervalMillSecond
        {
            get { return m_animationTimer.Interval; }
            set { m_animationTimer.Interval = value; }
        }
        public int NumberOfFrame
        {
            get { return m_numberOfFrame; }
            set { m_numberOfFrame = value; }
        }
        public int FrameCount
        {
            get { return m_frameCount; }
        }

        #endregion

        #region Public functions

        /// <summary>
        /// Constructor of animation manager
        /// </summary>
        /// <param name="intervalMillSec">Interval of each frame(milli second)</param>
        /// <param name="drawform">Callback function of drawing form</param>
        public AnimationManager(int intervalMillSec, DrawFormEventHandler drawform)
        {
            m_animationTimer = new WF.Timer();
            m_animationTimer.Tick += AnimationCallback;
            m_animationTimer.Interval = intervalMillSec;
            m_frameCount = 0;
            m_drawformEvent = drawform;
            m_random = new Random();
            // m_initAnimationChain stays null until SetAnimation gets data, so a Reset before then
            // leaves m_animationChain null.
            m_animationChain = new List<AnimationChainItem>();
        }

        /// <summary>
        /// Builds the chain for a new animation and saves a copy of it; it does not stop a timer
        /// that is already running.
        /// </summary>
        public void SetAnimation(string soundName, AnimationData animeData)
        {
            // register items of animation chain
            m_animationImage = null;
            // Cleared first so that null data leaves Start unable to run and DrawingAnime drawing
            // nothing.
            m_bAnimation = false;
            m_bIsDrawAnimationImage = false;

            m_animationChain = new List<AnimationChainItem>();

            // set animation to chain
            if (animeData != null)
            {
                // Overrides any value set earlier through NumberOfFrame.
                m_numberOfFrame = animeData.TotalNumberOfFrames;
                foreach (var p in animeData.ParameterList)
                {
                    var paramType = p.GetType();

                    var properties = paramType.GetProperties();
                    // Parameters are told apart by their runtime type name with Parameter removed,
                    // so a type named BlinkingParameter becomes Blinking. Any other name falls
                    // through the switch and adds no item.
                    var paramName = paramType.Name.Replace("Parameter", "");
                    switch (paramName)
                    {
                        case "Blinking":
                            int numberOfBlinking = 0;
                            int numberOfDisplayFrames = 0;
                            int numberOfHideFrames = 0;
                            // Settings are read by reflection from properties whose names contain
                            // the given text. A missing property keeps its default of 0, and a
                            // property of another type makes the cast throw.
                            foreach (var item in properties)
                            {
                                if (item.Name.Contains("NumberOfBlinking"))
                                {
                                    numberOfBlinking = (int)item.GetValue(p, null);
                                }
                                if (item.Name.Contains("NumberOfDisplayFrames"))
                                {
                                    numberOfDisplayFrames = (int)item.GetValue(p, null);
                                }
                                if (item.Name.Contains("NumberOfHideFrames"))
                                {
                                    numberOfHideFrames = (int)item.GetValue(p, null);
                                }
                            }
                            // Each window runs from OffsetFrmaes to OffsetFrmaes plus
                            // NumberOfFrames, and the tick handler includes both ends: offset 5
                            // with 10 frames is active on frames 5 through 15.
                            m_animationChain.Add(
                                new AnimationChainItem(
                                    p.OffsetFrmaes,
                                    p.NumberOfFrames + p.OffsetFrmaes,
                                    numberOfBlinking,
                                    numberOfDisplayFrames,
                                    numberOfHideFrames));
                            continue;
                        case "Moving":
                            PointF movingVelocity = new PointF();
                            foreach (var item in properties)
                            {
                                if (item.Name.Contains("Velocity"))
                                {
                                    // Added to the location on every active frame, so it is a step
                                    // in pixels per frame.
                                    movingVelocity = (PointF)item.GetValue(p, null);
                                }
                            }
                            m_animationChain.Add(
                                new AnimationChainItem(
                                    p.OffsetFrmaes,
                                    p.NumberOfFrames + p.OffsetFrmaes,
                                    movingVelocity));
                            continue;
                        case "Shaking":
                            int shakingRandomRange = 0;
                            foreach (var item in properties)
                            {
                                if (item.Name.Contains("RandomRange"))
                                {
                                    shakingRandomRange = (int)item.GetValue(p, null);
                                }
                            }
                            m_animationChain.Add(
                                new AnimationChainItem(
                                    p.OffsetFrmaes,
                                    p.NumberOfFrames + p.OffsetFrmaes,
                                    shakingRandomRange));
                            continue;
                        case "Fading":
                            // Both values end up as a ColorMatrix alpha factor, where 1.0 leaves
                            // the image opaque and 0.0 makes it fully transparent.
                            float fadingStartAlpha = 0.0f;
                            float fading = 0.0f;
                            foreach (var item in properties)
                            {
                                if (item.Name.Contains("StartAlphaPercent"))
                                {
                                    fadingStartAlpha = (float)item.GetValue(p, null);
                                }
                                if (item.Name.Contains("AlphaIncrementPercent"))
                                {
                                    fading = (float)item.GetValue(p, null);
                                }
                            }
                            m_animationChain.Add(
                                new AnimationChainItem(
                                    p.OffsetFrmaes,
                                    p.NumberOfFrames + p.OffsetFrmaes,
                                    fadingStartAlpha,
                                    fading));
                            continue;
                    }
                }
                // Both fields get the same image, so Fading can always draw from the unfaded
                // source while m_animationImage changes.
                m_animationImage = animeData.AnimeImage;
                m_originAnimationImage = animeData.AnimeImage;
                m_initialDrawLocation = (PointF)animeData.InitialLocation;
                m_currentDrawLocation = (PointF)animeData.InitialLocation;

                // Each item is copied rather than shared, so counters and alpha that change during
                // a run never reach the saved list.
                m_initAnimationChain = new List<AnimationChainItem>();
                foreach (var item in m_animationChain)
                {
                    m_initAnimationChain.Add(new AnimationChainItem(item));
                }

                m_bAnimation = true;
            }
        }

        /// <summary>
        /// Start aniamtion
        /// </summary>
        public void Start()
        {
            // Runs only when the global setting allows animation and SetAnimation has loaded data.
            if (Program.Settings.AnimationEnabled && m_bAnimation)
            {
                // The draw flag is set only when there is an image, so an animation without one
                // still ticks, moves and ends but paints nothing.
                m_bIsDrawAnimationImage = true;
                if (m_animationImage == null)
                {
                    m_bIsDrawAnimationImage = false;
                }
                // A second Start while the timer runs goes through Restert, which returns to frame
                // 0 instead of carrying on from the current frame.
                if (!m_animationTimer.Enabled)
                {
                    m_animationTimer.Start();
                }
                else
                {
                    Restert();
                }
            }
        }

        /// <summary>
        /// Stop animation
        /// </summary>
        public void Stop()
        {
            // The timer stops before Reset so no tick runs on half-restored state. The redraw
            // comes last, so the form repaints with the draw flag already cleared and the image
            // hidden.
            m_animationTimer.Stop();
            Reset();
            m_drawformEvent();
        }

        /// <summary>
        /// Stop animation (Call by only form closed)
        /// </summary>
        public void SafeClosing()
        {
            // Unlike Stop, this neither resets state nor invokes the draw callback.
            m_animationTimer.Stop();
        }

        /// <summary>
        /// Remove all animation
        /// </summary>
        public void RemoveAnimation()
        {
            // m_bAnimation stays true, so a later Start still runs the timer and draws the plain
            // image at its initial location until NumberOfFrame is reached.
            m_animationTimer.Stop();
            Reset();
            // Clears the current chain and the saved initial chain, so a later Restart runs no
            // effects.
            if (m_animationChain != null) m_animationChain.Clear();
            if (m_initAnimationChain != null) m_initAnimationChain.Clear();
            m_drawformEvent();
        }

        /// <summary>
        /// Restert the animation
        /// </summary>
        public void Restert()
        {
            // Same order as Stop, but the draw flag is set again after Reset clears it, and no
            // redraw is asked for until the next tick.
            m_animationTimer.Stop();
            Reset();
            m_bIsDrawAnimationImage = m_animationImage != null;
            m_animationTimer.Start();
        }

        /// <summary>
        /// Drawing animation on GDI+ graphics
        /// </summary>
        /// <param name="g">GDI+ graphics</param>
        public void DrawingAnime(Graphics g)
        {
            if (m_bIsDrawAnimationImage && m_bIsDrawAnimationImage)
            {
                // The image is drawn at its own pixel size with its top-left corner at the current
                // location.
                g.DrawImage(m_animationImage, new RectangleF(m_currentDrawLocation, m_animationImage.Size));
            }
        }

        #endregion

        #region Private functions

        private void AnimationCallback(object sender, EventArgs e)
        {
            // The counter rises before the window test, so the first tick tests frame 1.
            m_frameCount++;
            if (m_animationChain.Count != 0)
            {
                // Items run in list order, which is the order of the parameters. Shaking rebuilds
                // the location from the initial point, so a Moving step earlier in the same frame
                // is overwritten, while one after it still adds on.
                foreach (var item in m_animationChain)
                {
                    if (m_frameCount >= item.StartFrame && m_frameCount <= item.EndFrame)
                    {
                        item.UpdateEvent();
                    }
                }
            }
            // The redraw comes before the end test, so the last frame is painted before Stop
            // resets and repaints again.
            m_drawformEvent();
            // With NumberOfFrame 30, the 30th tick draws and then stops; a value of 0 or less
            // stops after the first tick.
            if (m_frameCount >= m_numberOfFrame)
            {
                Stop();
            }
        }

        /// <summary>
        /// Puts back the original image and location and the saved chain. The saved list is
        /// copied, so effect state changed during a run does not stay for later runs.
        /// </summary>
        private void Reset()
        {
            m_frameCount = 0;
            m_bIsDrawAnimationImage = false;
            m_animationImage = m_originAnimationImage;
            m_currentDrawLocation = m_initialDrawLocation;
            m_animationChain = m_initAnimationChain == null
                ? null
                : m_initAnimationChain.Select(i => new AnimationChainItem(i)).ToList();
        }
        #endregion

        /// <summary>
        /// One effect with an inclusive frame window. The constructor overload that is used decides
        /// which private method is stored as the update step, and only that effect's fields are
        /// set.
        /// </summary>
        class AnimationChainItem
        {
            private int m_startFrame;
            private int m_endFrame;
            private UpdateAnimationEventHandler m_updateEvent;

            // parameters in Blinking
            private int m_blinkingNumberOfBlinking;
            private int m_blinkingNumberOfDisplayFrames;
            private int m_blinkingNumberOfHideFrames;
            /// <summary>
            /// Frames since the last switch between shown and hidden.
            /// </summary>
            private int m_blinkingFrameCount;
            /// <summary>
            /// How many times the image has reappeared.
            /// </summary>
            private int m_blinkingBlinkingCount;

            // parameters in Moving
            private PointF m_movingVelocity;

            // parameters in Shaking
            private int m_shakingRnadomRange;

            // paramers in Fading
            private float m_fadingCurrentAlpha;
            /// <summary>
            /// Added to the current alpha before each faded frame is drawn.
            /// </summary>
            private float m_fadingAlphaIncrement;
            private float m_fadingStartAlpha;

            #region Public properties

            public int StartFrame
            {
                get { return m_startFrame; }
            }
            public int EndFrame
            {
                get { return m_endFrame; }
            }
            /// <summary>
            /// The tick handler calls this delegate once for each frame inside the window.
            /// </summary>
            public UpdateAnimationEventHandler UpdateEvent
            {
                get { return m_updateEvent; }
            }

            #endregion

            #region Public functions

            /// <summary>
            /// Constructor of blink effect
            /// </summary>
            /// <param name="startFrame">Starting time of animation</param>
            /// <param name="endFrame">Ending time of animaiton</param>
            /// <param name="numberOfBlink">Number of blinking for ending time</param>
            /// <param name="numberOfDisplayFrames">The number of frames while displayed</param>
            /// <param name="numberOfHideFrames">The number of frames while not displayed</param>
            public AnimationChainItem(
                int startFrame,
                int endFrame,
                int numberOfBlink,
                int numberOfDisplayFrames,
                int numberOfHideFrames)
            {
                m_startFrame = startFrame;
                m_endFrame = endFrame;
                m_blinkingNumberOfBlinking = numberOfBlink;
                m_blinkingNumberOfDisplayFrames = numberOfDisplayFrames;
                m_blinkingNumberOfHideFrames = numberOfHideFrames;
                m_blinkingBlinkingCount = 0;
                m_updateEvent = Blinking;
            }

            /// <summary>
            /// Constructor of moving effect
            /// </summary>
            /// <param name="startFrame">Starting time of animation</param>
            /// <param name="endFrame">Ending time of animaiton</param>
            /// <param name="velocity">Velocity of moving</param>
            public AnimationChainItem(int startFrame, int endFrame, PointF velocity)
            {
                m_startFrame = startFrame;
                m_endFrame = endFrame;
                m_movingVelocity = velocity;
                m_updateEvent = Moving;
            }

            /// <summary>
            /// Constructor of shaking effect
            /// </summary>
            /// <param name="startFrame">Starting time of animation</param>
            /// <param name="endFrame">Ending time of animaiton</param>
            /// <param name="randomrange">Random range for moving radius</param>
            public AnimationChainItem(int startFrame, int endFrame, int randomrange)
            {
                m_startFrame = startFrame;
                m_endFrame = endFrame;
                m_shakingRnadomRange = randomrange;
                m_updateEvent = Shaking;
            }

            /// <summary>
            /// Constructor of fading effect
            /// </summary>
            /// <param name="startFrame">Starting time of animation</param>
            /// <param name="endFrame">Ending time of animaiton</param>
            /// <param name="startAlpha">Start alpah percent</param>
            /// <param name="alphaIncrement">The amount of alpha percent for each frame</param>
            public AnimationChainItem(int startFrame, int endFrame, float startAlpha, float alphaIncrement)
            {
                m_startFrame = startFrame;
                m_endFrame = endFrame;
                m_fadingCurrentAlpha = startAlpha;
                m_fadingAlphaIncrement = alphaIncrement;
                m_fadingStartAlpha = startAlpha;
                m_updateEvent = Fading;
            }

            /// <summary>
            /// Copies only the fields of the item's own effect, chosen by the stored method's name.
            /// If an effect method is renamed without updating these strings, m_updateEvent stays
            /// null and the tick handler throws. Counters and alpha are copied as they are, so
            /// copying the saved list yields items in their starting state.
            /// </summary>
            public AnimationChainItem(AnimationChainItem item)
            {
                m_startFrame = item.m_startFrame;
                m_endFrame = item.m_endFrame;
                if (item.m_updateEvent.Method.Name == "Blinking")
                {
                    m_blinkingNumberOfBlinking = item.m_blinkingNumberOfBlinking;
                    m_blinkingNumberOfDisplayFrames = item.m_blinkingNumberOfDisplayFrames;
                    m_blinkingNumberOfHideFrames = item.m_blinkingNumberOfHideFrames;
                    m_blinkingBlinkingCount = item.m_blinkingBlinkingCount;
                    m_updateEvent = Blinking;
                }
                else if (item.m_updateEvent.Method.Name == "Moving")
                {
                    m_movingVelocity = item.m_movingVelocity;
                    m_updateEvent = Moving;
                }
                else if (item.m_updateEvent.Method.Name == "Shaking")
                {
                    m_shakingRnadomRange = item.m_shakingRnadomRange;
                    m_updateEvent = Shaking;
                }
                else if (item.m_updateEvent.Method.Name == "Fading")
                {
                    m_fadingCurrentAlpha = item.m_fadingCurrentAlpha;
                    m_fadingAlphaIncrement = item.m_fadingAlphaIncrement;
                    m_fadingStartAlpha = item.m_fadingStartAlpha;
                    m_updateEvent = Fading;
                }
            }

            #endregion

            #region Private functions

            /// <summary>
            /// Toggles the shared draw flag: it hides after NumberOfDisplayFrames shown frames,
            /// then shows again after NumberOfHideFrames hidden frames and counts one reappearance.
            /// With display 3 and hide 2, the image shows for 3 frames, hides for 2, then shows
            /// again. On the reappearance whose count equals NumberOfBlinking it stays hidden
            /// instead, and later cycles resume the pattern.
            /// </summary>
            private void Blinking()
            {
                m_blinkingFrameCount++;
                if (m_bIsDrawAnimationImage && m_blinkingFrameCount >= m_blinkingNumberOfDisplayFrames)
                {
                    m_blinkingFrameCount = 0;
                    m_bIsDrawAnimationImage = false;
                }
                else if (!m_bIsDrawAnimationImage && m_blinkingFrameCount >= m_blinkingNumberOfHideFrames)
                {
                    m_blinkingFrameCount = 0;
                    // Shows again only when an image exists, the same check Start makes.
                    m_bIsDrawAnimationImage = m_animationImage != null;
                    m_blinkingBlinkingCount++;
                    if (m_blinkingBlinkingCount == m_blinkingNumberOfBlinking)
                    {
                        m_bIsDrawAnimationImage = false;
                    }
                }
            }

            private void Moving()
            {
                // Velocity (2, -1) over 10 active frames moves the image 20 pixels right and 10
                // up, since screen Y grows downward.
                m_currentDrawLocation.X += m_movingVelocity.X;
                m_currentDrawLocation.Y += m_movingVelocity.Y;
            }

            private void Shaking()
            {
                // Offsets start from the initial point each frame, so shaking does not drift, and
                // it undoes earlier Moving steps. Random.Next excludes its upper bound, so range 3
                // gives offsets from -3 to 2 on each axis.
                m_currentDrawLocation = m_initialDrawLocation;
                m_currentDrawLocation.X += m_random.Next(-m_shakingRnadomRange, m_shakingRnadomRange);
                m_currentDrawLocation.Y += m_random.Next(-m_shakingRnadomRange, m_shakingRnadomRange);
            }

            private void Fading()
            {
                // Alpha advances even when there is no image. A start of 0.2 with increment 0.1
                // draws the first active frame at 0.3, so the start value itself is never shown.
                m_fadingCurrentAlpha += m_fadingAlphaIncrement;
                if (m_animationImage == null) return;
                // Makes a new bitmap every frame and disposes the faded image it replaces.
                Image fadingImage = new Bitmap(m_animationImage.Width, m_animationImage.Height);
                Graphics fadingGraphics = Graphics.FromImage(fadingImage);
                ColorMatrix fadingMatrix = new ColorMatrix();
                fadingMatrix.Matrix00 = 1.0f;
                fadingMatrix.Matrix11 = 1.0f;
                fadingMatrix.Matrix22 = 1.0f;
                // Only the alpha entry scales; the colour channels pass through unchanged.
                fadingMatrix.Matrix33 = m_fadingCurrentAlpha;
                fadingMatrix.Matrix44 = 1.0f;

                ImageAttributes fadingAttributes = new ImageAttributes();
                fadingAttributes.SetColorMatrix(fadingMatrix);

                // Always drawn from the original image, so alpha is applied once instead of
                // compounding over frames.
                fadingGraphics.DrawImage(m_originAnimationImage,
                    new Rectangle(0, 0, fadingImage.Width, fadingImage.Height), 0, 0,
                    fadingImage.Width, fadingImage.Height, GraphicsUnit.Pixel, fadingAttributes);

                fadingGraphics.Dispose();
                fadingAttributes.Dispose();
                if (m_animationImage != m_originAnimationImage) m_animationImage.Dispose();
                m_animationImage = fadingImage;
            }

            #endregion
        }
    }
}

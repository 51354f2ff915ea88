/*
 * Draws a horizontal slider with a thumb, a line from the slider start to the thumb, and two range
 * lines on either side of the thumb, and turns mouse drags and key presses into thumb and range
 * changes. The Load handler sizes the panel from the visual parameter, places the thumb from the
 * value parameter, then builds the line geometry and creates any pens still missing, in that order
 * because each step reads what the one before set. Drawing takes one of two paths: the panel's
 * Paint handler draws in panel coordinates, and DrawControl draws onto a caller's Graphics offset
 * by the control and panel locations. A left-button drag moves the thumb until the pointer jumps
 * vertically, then switches to range mode, where vertical motion changes the range until the
 * button is released. Every change raises SliderUpdate with the range ends as fractions of the
 * base line length.
 */
using Norvevik.CustomControl.EventArgument;
using Norvevik.CustomControl.ValueParameter;
using Norvevik.CustomControl.VisualParameter;
using Norvevik.Interfaces;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Norvevik.CustomControl
{
    /// <summary>
    ///    RandomRangeSliderのUserControlです
    /// </summary>
    public partial class NorvevikRandomRangeSlider : UserControl, INorvevikControl
    {
        #region Member Variables
        /// <summary>
        /// Mutable struct holding a line's two end points. Because it is a value type, the fields
        /// below are changed in place through the Set… properties; copying one into a local and
        /// setting that would leave the field unchanged.
        /// </summary>
        private struct LineData
        {
            private Point m_start;
            private Point m_end;

            public Point Start
            {
                set { m_start = value; }
                get { return m_start; }
            }
            public Point End
            {
                set { m_end = value; }
                get { return m_end; }
            }

            /// <summary>
            /// Write-only setters that change one coordinate and keep the other, so the shared Y
            /// set by GetStartAndEnd survives when only X moves.
            /// </summary>
            public int SetStartX
            {
                set { m_start.X = value; }
            }

            public int SetStartY
            {
                set { m_start.Y = value; }
            }

            public int SetEndX
            {
                set { m_end.X = value; }
            }

            public int SetEndY
            {
                set { m_end.Y = value; }
            }

            /// <summary>
            ///    入力された始点/終点で、LineDataのオブジェクトを作成するコンストラクタです。
            /// </summary>
            /// <param name="start"> 始点 </param>
            /// <param name="end"> 終点 </param>
            public LineData(Point start, Point end)
            {
                this.m_start = start;
                this.m_end = end;
            }
        }

        /// <summary>
        /// In panel coordinates at Y equal to half the panel height. X runs from half the thumb
        /// image width to that plus SliderWidth, or from 0 to the panel width when there is no
        /// thumb image.
        /// </summary>
        private LineData m_baseLine;                //スライダの底アンチエイリアスラインの座標データ
        /// <summary>
        /// X is the thumb centre in panel coordinates. Y is set to 0 wherever the point is rebuilt
        /// and is never changed elsewhere, so the thumb is drawn from the top of the panel.
        /// </summary>
        private Point m_thumbPoint;                 //サムの座標
        private LineData m_thumbLine;               //サムを示すラインの座標データ
        /// <summary>
        /// The left line runs from the range's left end to the thumb and the right line from the
        /// thumb to the range's right end. Each collapses to zero length at the thumb when there is
        /// no range on that side.
        /// </summary>
        private LineData m_randomRangeLeft;         //ランダムの範囲(左)を示すラインの座標データ
        private LineData m_randomRangeRight;        //ランダムの範囲(右)を示すラインの座標データ

        /// <summary>
        /// Distance from base start to base end, computed once in Load. Both ends share one Y, so
        /// it equals the horizontal length. It scales fractions in SetRandomRange and divides
        /// distances in CallSliderUpdate.
        /// </summary>
        private float m_baseLineLength;             //スライダの長さ

        /// <summary>
        /// Either taken from the visual parameter in Load or built by CreatePens when still null.
        /// </summary>
        private Pen m_baseLinePen;                  //スライダの底アンチエイリアスラインを描くペン
        private Pen m_slideLinePen;                 //サムを示すラインを描くペン
        private Pen m_randomRangePen;               //ランダムの範囲を示すラインを描くペン
        private Pen m_shadowPen;                    //影を描くペン

        private MRRSValueParameter m_valueParameter;//値による見栄え変更をまとめたパラメータ
        private Image m_thumbImage;                 //サムの画像

        /// <summary>
        /// Null when the parameterless constructor is used. DrawControl, SetThumbPosition,
        /// ResetRandomRangeLine and the key handler read it without a null check, so they need the
        /// other constructor.
        /// </summary>
        private MRRSVisualParameter m_visualParameter;  //見栄え紀市のみまとめたパラメータ

        /// <summary>
        /// These colours are read only by CreatePens, which runs in Load and builds only missing
        /// pens. Setting a colour after Load does not change a pen that already exists.
        /// </summary>
        private Color m_baseLineColor = Color.Black;                    //スライダの底のアンチエイリアスラインの色
        private Color m_thumbLineGradientStartColor = Color.White;      //サムを示すラインのグラデーション始点の色
        private Color m_thumbLineGradientEndColor = Color.Black;        //サムを示すラインのグラデーション終点の色
        private Color m_randomRangeGradientStartColor = Color.White;    //ランダムレンジの範囲を示すラインのグラデーション始点の色
        private Color m_randomRangeGradientEndColor = Color.Black;      //ランダムレンジの範囲を示すラインのグラデーション終点の色
        private Color m_shadowColor = Color.Black;                      //影の色

        /// <summary>
        /// Reference Y for range sliding: the sign of (this minus the current Y) picks the
        /// direction. It starts at the thumb Y (0) and is updated only when ResetRandomRange
        /// accepts a movement.
        /// </summary>
        private int m_lastMouseYposition;       //最後のマウスのY座標
        /// <summary>
        /// Once true, RandomRangeSlideCheck returns false, so the thumb stops following the mouse
        /// until MouseUp clears it.
        /// </summary>
        private Boolean m_bRandomRangeSlide;    //マウスが最後に移動したとき、どちらのスライドだったか
        /// <summary>
        /// True for the parameterless constructor, so the mouse handlers call Refresh and the panel
        /// repaints itself. False with a visual parameter, where redrawing is left to whoever calls
        /// DrawControl.
        /// </summary>
        private Boolean m_bUseRefresh = true;   //再描画ようのフラグ
        /// <summary>
        /// Decided in Load and read only by DrawBaseLine (the DrawControl path). The panel's Paint
        /// handler draws the base line regardless.
        /// </summary>
        private Boolean m_bUseBaseLine;         //ベースラインを使用するかどうか

        /// <summary>
        /// Set at the end of every MouseMove and MouseClick, whichever button is down. The movement
        /// tests compare the new position against it.
        /// </summary>
        private Point m_previousMousePosition;  //1フレーム前のマウスの位置

        #endregion

        /// <summary>
        /// スライダの底のアンチエイリアスラインの色を取得・設定します
        /// </summary>
        public Color MRRS_BaseLineColor {
            // Plain stored value; see the note on the colour fields about when it takes effect.
            get { return m_baseLineColor; }
            set { m_baseLineColor = value; }
        }

        /// <summary>
        /// サムを示すラインのグラデーション始点の色を取得・設定します
        /// </summary>
        public Color MRRS_ThumbGradientStartColor {
            get { return m_thumbLineGradientStartColor; }
            set { m_thumbLineGradientStartColor = value; }
        }

        /// <summary>
        /// サムを示すラインのグラデーション終点の色を取得・設定します
        /// </summary>
        public Color MRRS_ThumbGradientEndColor {
            get { return m_thumbLineGradientEndColor; }
            set { m_thumbLineGradientEndColor = value; }
        }

        /// <summary>
        /// ランダムレンジの範囲を示すラインのグラデーション始点の色を取得・設定します
        /// </summary>
        public Color MRRS_RandomRangeGradientStartColor {
            get { return m_randomRangeGradientStartColor; }
            set { m_randomRangeGradientStartColor = value; }
        }

        /// <summary>
        /// ランダムレンジの範囲を示すラインのグラデーション終点の色を取得・設定します
        /// </summary>
        public Color MRRS_RandomRangeGradientEndColor {
            get { return m_randomRangeGradientEndColor; }
            set { m_randomRangeGradientEndColor = value; }
        }

        /// <summary>
        /// 影の色を取得・設定します
        /// </summary>
        public Color MRRS_ShadowColor {
            get { return m_shadowColor; }
            set { m_shadowColor = value; }
        }

        /// <summary>
        /// スライダの名前を取得・設定します
        /// </summary>
        [Browsable(false)]
        public String MRRS_Name {
            // DrawSliderName draws this same label text onto the caller's Graphics.
            get { return m_lblSliderName.Text; }
            set { m_lblSliderName.Text = value; }
        }

        /// <summary>
        /// フォントを取得・設定します
        /// </summary>
        [Browsable(false)]
        public Font MRRS_Font {
            // Set-only; applies one font to both labels. It also turns on GDI+ text rendering for
            // them, the same renderer used by the DrawString and MeasureString calls in
            // DrawControl.
            set {
                m_lblSliderName.UseCompatibleTextRendering = true;
                m_lblSliderName.Font = value;

                m_lblCurrentValue.UseCompatibleTextRendering = true;
                m_lblCurrentValue.Font = value;
            }
        }

        /// <summary>
        /// 値を計算するクラスのインスタンスを取得・設定します
        /// </summary>
        [Browsable(false)]
        public MRRSValueParameter ValueParameter {
            // Must be assigned before Load for the thumb to be placed from its value. Drawing,
            // mouse and key handling dereference it without a null check.
            get { return m_valueParameter; }
            set { m_valueParameter = value; }
        }

        /// <summary>
        /// 現在の値を取得・設定します。
        /// </summary>
        public String CurrentValueText {
            // Only sets the label text; DrawControl draws the string passed to it, not this label.
            set { m_lblCurrentValue.Text = value; }
        }

        /// <summary>
        /// スライダーの内容が更新されたときに通知するイベントです。
        /// </summary>
        public event SliderUpdateEventHandler SliderUpdate;

        /// <summary>
        /// マウスの左クリックを開放したときに通知するイベントです。
        /// </summary>
        public event SliderEventHandler SliderMouseUp;

        #region Contructor
        /// <summary>
        /// NorvevikRandomRangeSliderのUserControlの
        /// インスタンスを初期化するコンストラクタです 
        /// </summary>
        public NorvevikRandomRangeSlider()
        {
            //デザイン用
            InitializeComponent();
            // With this constructor m_visualParameter stays null and m_bUseRefresh stays true, so
            // the control sizes from the designer values and paints itself.
            m_bRandomRangeSlide = false;
        }

        /// <summary>
        ///    NorvevikRandomRangeSliderのUserControlのインスタンスを
        ///    見栄えに関するパラメータを基に作成するコンストラクタです
        /// </summary>
        /// <param name="visualParamter"> 見栄えに関わるパラメータ </param>
        public NorvevikRandomRangeSlider(MRRSVisualParameter visualParamter)
        {
            InitializeComponent();
            // Kept for Load, which copies sizes, locations, fonts, pens and the thumb image from
            // it.
            m_visualParameter = visualParamter;
            m_bUseRefresh = false;
            m_bRandomRangeSlide = false;
        }
        #endregion

        //---------外側に描画の処理を正常に行うのに必要な部分ここから---------
        #region 描画用関数
        /// <summary>
        /// スライダーを描画するメソッドです。
        /// </summary>
        /// <param name="g"> 描画用 </param>
        /// <param name="currentValueString"> 現在のスライダの値（バーの右上に描画する文字） </param>
        public void DrawControl(Graphics g, string currentValueString = null)
        {
            // Draws onto a caller's Graphics, so every panel coordinate is shifted by realPoint.
            // Later calls paint over earlier ones: the thumb covers the range lines, and the
            // shadow goes over all lines and the thumb.
            g.SmoothingMode = SmoothingMode.HighQuality;
            g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;

            // Example: control at (10,50) and panel at (3,19) give realPoint (13,69). A base start
            // of (12,85) is then drawn at (25,154).
            Point realPoint = new Point(Location.X + m_pnlSlider.Location.X, Location.Y + m_pnlSlider.Location.Y);

            if (m_visualParameter.SliderBackground != null)
            {
                // The background is drawn at its own size from the panel's origin, not stretched
                // to the panel.
                g.DrawImage(m_visualParameter.SliderBackground, new Rectangle(realPoint, m_visualParameter.SliderBackground.Size));
            }

            DrawBaseLine(g, realPoint);
            DrawSlideLine(g, realPoint);
            DrawRandomRangeLine(g, realPoint);
            DrawThumb(g, realPoint);
            DrawShadow(g, realPoint);
            DrawSliderName(g);
            DrawCurrentValue(g, currentValueString);
        }
        #endregion
        //---------外側に描画の処理を正常に行うのに必要な部分ここまで   ---------

        #region Public Method
        /// <summary>
        /// 現在の値を基にサムの位置を再設定するメソッドです。
        /// </summary>
        public void ResetThumbPosition()
        {
            if (m_visualParameter != null)
            {
                // Adds half the thumb image width so the thumb lines up with m_baseLine, which
                // starts at that margin. Example: SliderWidth 400, position 0.25 and a 20-pixel
                // thumb give X = 100 + 10 = 110. This path reads ThumbImage.Width directly, so it
                // needs a thumb image.
                m_thumbPoint = new Point((int)(m_visualParameter.SliderWidth * m_valueParameter.CurrentPostion) + m_visualParameter.ThumbImage.Width / 2, 0);
            }
            else
            {
                m_thumbPoint = new Point((int)(m_pnlSlider.Width * m_valueParameter.CurrentPostion), 0);
            }
            // Only the end X moves; the thumb line keeps its Y.
            m_thumbLine.End = new Point(m_thumbPoint.X, m_thumbLine.End.Y);
        }

        /// <summary>
        /// ランダムレンジの範囲を設定するメソッドです。
        /// </summary>
        /// <param name="randomMin"> ランダムレンジ左端の位置割合 </param>
        /// <param name="randomMax"> ランダムレンジ右端の位置割合 </param>
        public void SetRandomRange(float randomMin, float randomMax)
        {
            // Fractions are scaled by m_baseLineLength and offset by the base start. Example:
            // length 400, start 12 and randomMin 0.2 give a left start of 92. A value of exactly 0
            // collapses that side onto the thumb. The inner ends take the current thumb X, so call
            // this after the thumb has moved.
            if (randomMin != 0f)
            {
                m_randomRangeLeft.SetStartX = (int)(m_baseLineLength * randomMin + m_baseLine.Start.X);
                m_randomRangeLeft.SetEndX = m_thumbPoint.X;
            }
            else
            {
                m_randomRangeLeft.SetStartX = m_thumbPoint.X;
                m_randomRangeLeft.SetEndX = m_thumbPoint.X;
            }

            if (randomMax != 0f)
            {
                m_randomRangeRight.SetStartX = m_thumbPoint.X;
                m_randomRangeRight.SetEndX = (int)(m_baseLineLength * randomMax + m_baseLine.Start.X);
            }
            else
            {
                m_randomRangeRight.SetStartX = m_thumbPoint.X;
                m_randomRangeRight.SetEndX = m_thumbPoint.X;
            }
        }
        #endregion

        #region Initialize
        /// <summary>
        /// スライダの始点/終点を計算するメソッドです。
        /// </summary>
        private void GetStartAndEnd()
        {
            // All lines share this Y, and every pen is as wide as the panel is tall, so the
            // strokes fill the panel vertically. Example: a panel 171 high gives Y 85. This reads
            // m_thumbPoint and m_thumbImage, so both must be set before it runs.
            int thumbLineHeight = m_pnlSlider.Height / 2;

            //スライダの始点/終点を掛け算して出す
            //マージンはthumbWidth / 2
            if (m_thumbImage != null)
            {
                // Example: a 24-pixel thumb gives a base line from X 12 to 12 + SliderWidth. A
                // thumb centred on the start then begins at X 0.
                m_baseLine = new LineData(new Point(m_thumbImage.Width / 2, thumbLineHeight),
                                          new Point(m_thumbImage.Width / 2 + m_visualParameter.SliderWidth, thumbLineHeight));
            }
            //マージンは半分のパネルの高さ
            else
            {
                m_baseLine = new LineData(new Point(0, thumbLineHeight), new Point(m_pnlSlider.Width, thumbLineHeight));
            }
            // Rebuilt here, so the thumb line's Y is only correct after this call.
            m_thumbLine = new LineData(new Point(m_baseLine.Start.X, thumbLineHeight), new Point(m_thumbPoint.X, thumbLineHeight));

            //ランダ務の両脇用
            m_randomRangeLeft.Start = new Point(m_thumbPoint.X, thumbLineHeight);
            // The range lines begin as zero-length points at the thumb until a range is computed.
            m_randomRangeLeft.End = m_randomRangeLeft.Start;
            m_randomRangeRight.Start = new Point(m_thumbPoint.X, thumbLineHeight);
            m_randomRangeRight.End = m_randomRangeRight.Start;

            // The thumb Y is 0, so range-direction tracking starts from the top of the panel.
            m_lastMouseYposition = m_thumbPoint.Y;
        }

        /// <summary>
        /// 初期化時にスライダに使うペンを作るメソッド。
        /// </summary>
        private void CreatePens()
        {
            // Each pen is created only if still null, so pens supplied by the visual parameter in
            // Load are kept. The pens are as wide as the panel is tall. Round caps extend each
            // stroke by half that width beyond its end points.
            if (m_baseLinePen == null)
            {
                m_baseLinePen = new Pen(m_baseLineColor, m_pnlSlider.Height);
                m_baseLinePen.StartCap = LineCap.Round;
                m_baseLinePen.EndCap = LineCap.Round; 
            }

            if (m_slideLinePen == null)
            {
                // The gradient runs top to bottom from panel Y 0 to the panel height, so the
                // colour changes across the stroke's thickness rather than along its length.
                LinearGradientBrush gb = new LinearGradientBrush(new Point(0, 0), new Point(0, m_pnlSlider.Height), m_thumbLineGradientStartColor, m_thumbLineGradientEndColor);
                m_slideLinePen = new Pen(gb, m_pnlSlider.Height);
                m_slideLinePen.StartCap = LineCap.Round;
                m_slideLinePen.EndCap = LineCap.Round; 
            }

            if (m_randomRangePen == null)
            {
                LinearGradientBrush gb = new LinearGradientBrush(new Point(0, 0), new Point(0, m_pnlSlider.Height), m_randomRangeGradientStartColor, m_randomRangeGradientEndColor);
                m_randomRangePen = new Pen(gb, m_pnlSlider.Height);
                m_randomRangePen.StartCap = LineCap.Round;
                m_randomRangePen.EndCap = LineCap.Round; 
            }

            if (m_shadowPen == null)
            {
                // Fades from the shadow colour to transparent. It is drawn last along the whole
                // base line, over the other lines.
                LinearGradientBrush gb = new LinearGradientBrush(new Point(0, 0), new Point(0, m_pnlSlider.Height), m_shadowColor, Color.Transparent);
                m_shadowPen = new Pen(gb, m_pnlSlider.Height);
                m_shadowPen.StartCap = LineCap.Round;
                m_shadowPen.EndCap = LineCap.Round; 
            }
        }
        #endregion

        #region Calculate
        /// <summary>
        /// 引数で渡した2点からその二点の距離を返すメソッドです
        /// </summary>
        /// <param name="p1"> 始点の座標 </param>
        /// <param name="p2"> 終点の座標 </param>
        /// <returns> 2点の距離 </returns>
        private float GetLength(PointF p1, PointF p2)
        {
            // Euclidean distance; for example (0,0) to (3,4) gives 5.
            return (float)Math.Sqrt(Math.Pow(p2.X - p1.X, 2) + Math.Pow(p2.Y - p1.Y, 2));
        }

        /// <summary>
        /// ランダムレンジのラインのサイズを設定するメソッドです。
        /// </summary>
        /// <param name="leftPos"> ランダムレンジ左端の位置割合 </param>
        /// <param name="rightPos"> ランダムレンジ右端の位置割合 </param>
        private void ResetRandomRangeLine(float leftPos, float rightPos)
        {
                // Here the left line runs from its left end to the thumb and the right line from
                // the thumb to its right end. Ends are scaled by SliderWidth, so this needs
                // m_visualParameter.
                m_randomRangeLeft.SetStartX = (int)(m_visualParameter.SliderWidth * leftPos + m_baseLine.Start.X);
                m_randomRangeLeft.SetEndX = m_thumbPoint.X;
                m_randomRangeRight.SetStartX = m_thumbPoint.X;
                m_randomRangeRight.SetEndX = (int)(m_visualParameter.SliderWidth * rightPos + m_baseLine.Start.X);
                // In non-step mode, tmp is where the current value would put the thumb. If the
                // thumb stands elsewhere and both range indices are 0, the lines collapse onto the
                // thumb. Example: SliderWidth 400, start 12, position 0.5 give tmp 212; a thumb at
                // 215 with no range collapses both lines.
                if (!m_valueParameter.IsStep)
                {
                    int tmp = (int)(m_visualParameter.SliderWidth * m_valueParameter.CurrentPostion + m_baseLine.Start.X);

                    if (m_thumbPoint.X != tmp)
                    {
                        if (m_valueParameter.CurrentRandomRangeLeftIndex == 0 && m_valueParameter.CurrentRandomRangeRightIndex == 0)
                        {
                            m_randomRangeLeft.SetStartX = m_thumbPoint.X;
                        }
                        if (m_valueParameter.CurrentRandomRangeRightIndex == 0 && m_valueParameter.CurrentRandomRangeLeftIndex == 0)
                        {
                            m_randomRangeRight.SetEndX = m_thumbPoint.X;
                        }
                    }
                }
        }

        /// <summary>
        /// スライダの値が変更された時にSliderUpdateEventHandlerを通して
        /// スライダの値が変わったという通知を流すメソッドです
        /// </summary>
        private void CallSliderUpdate()
        {
            // Raises the event only when there is a subscriber. The two fractions are distances
            // from the base start to the left range start and to the right range end, over the
            // base length. Example: start 12, length 400, left start 92 and right end 332 give 0.2
            // and 0.8. The geometry is whatever was last computed, by DrawControl or
            // SetRandomRange.
            if (SliderUpdate != null)
            {
                SliderUpdateEventArgs e = new SliderUpdateEventArgs(m_valueParameter, GetLength(m_baseLine.Start, m_randomRangeLeft.Start) / m_baseLineLength, GetLength(m_baseLine.Start, m_randomRangeRight.End) / m_baseLineLength);
                SliderUpdate(e); 
            }
        }
        #endregion

        #region Method
        /// <summary>
        /// サムのスライド時を司るメソッドです。
        /// サム、ランダムレンジのどちらのスライドかを決定し、
        /// サムの座標を計算するメソッドに渡す処理や、
        /// ランダムレンジのスライドを決定する責任を持ちます。
        /// </summary>
        /// <param name="mouse"> マウスの座標 </param>
        private void ThumbSlide(Point mouse)
        {
            //サムのスライド中（横方向）にサムからマウスが大きく離れたら、
            //ランダムレンジのスライドへの処理に移行
            if (RandomRangeSlideCheck(mouse))
            {
                // If the check passes, the thumb follows the mouse X. Otherwise range mode is
                // switched on, and the check then keeps failing until MouseUp resets the flag.
                SetThumbPosition(mouse.X);
            }
            else
            {
                m_bRandomRangeSlide = true;
            }
        }

        /// <summary>
        /// ランダムレンジのスライドに移行してよいかを判断するメソッドです。
        /// </summary>
        /// <param name="mouse"> マウスの座標 </param>
        /// <returns></returns>
        private Boolean RandomRangeSlideCheck(Point mouse)
        {
            //戻り値用
            Boolean haveReturn = false;

            //強制的にランダムスライドにしない状態であれば、判定を行う
            if (!m_bRandomRangeSlide)
            {
                //マウスの縦位置が、スライダのパネルの縦幅を基に計算
                //大きめにしているのはポインタの端がスライダの端より上に行くため
                if ((mouse.Y <= m_pnlSlider.Height + 20) && (mouse.Y >= -20))
                {
                    // Inside a band 20 pixels beyond the panel top and bottom, the thumb keeps
                    // sliding only while vertical change since the last event is at most 5.
                    // Example with a panel 171 high: previous Y 103 and current Y 100 pass, but
                    // previous Y 110 fails and range mode starts.
                    if ((Math.Abs(m_previousMousePosition.Y - mouse.Y) <= 5))
                    {
                        haveReturn = true;
                    }
                }
                else if (Math.Abs(m_previousMousePosition.X - mouse.X) >= 1) 
                {
                    // Outside the band, any horizontal movement keeps thumb sliding. Example: Y
                    // 250 with X changed by 2 returns true, while the same Y with no X change
                    // returns false.
                    haveReturn = true;
                }
            }

            //判定結果を返す
            return haveReturn;
        }

        /// <summary>
        /// マウスの位置を参照して、サムの座標を指定するメソッド。
        /// </summary>
        /// <param name="mouseXPos"> マウスのx座標 </param>
        private void SetThumbPosition(int mouseXPos)
        {
            //スライダの画像幅
            float margin = 0f;

            //使用していないときは0
            if (m_thumbImage != null)
            {
                // Integer division runs before the float conversion, so odd widths round down (a
                // 25-pixel thumb gives 12).
                margin = m_thumbImage.Width / 2; 
            }

            //スライダのパネル内かチェック
            if ((mouseXPos >= m_baseLine.Start.X - margin) && (mouseXPos <= m_baseLine.End.X + margin))
            {
                //スライダの長さから位置のパーセンテージを求める
                float percentePos = (float)(mouseXPos - m_baseLine.Start.X) / m_visualParameter.SliderWidth;
                // Mouse X is made relative to the base start and divided by SliderWidth, then
                // turned back into pixels from the fraction GetCurrentPosition returns. Example:
                // start 12, width 400, mouse 212 give 0.5, and a returned 0.5 puts the thumb at
                // 212. Within the margin the fraction can fall slightly below 0 or above 1. Beyond
                // the margin the thumb does not move.
                m_thumbPoint.X = (int)(m_visualParameter.SliderWidth * m_valueParameter.GetCurrentPosition(percentePos, false));
                m_thumbPoint.X += m_baseLine.Start.X;
            }
        }

        /// <summary>
        /// ランダムレンジのスライドを司るメソッドです。
        /// マウスの移動量を見て、レンジの幅を計算するメソッドに渡します。
        /// </summary>
        /// <param name="mouse"> マウスの座標 </param>
        private void ResetRandomRange(Point mouse)
        {
            //x座標の左右移動量 1以下
            //y座標の上下移動量 1以上
            if (Math.Abs(m_previousMousePosition.X - mouse.X) <= 1 && Math.Abs(m_previousMousePosition.Y - mouse.Y) >= 1)
            {
                //左にスライドさせたか、右にスライドさせたかの判定
                //返ってくる値は1か-1か0です。
                //移動量が0の時は何もせずに終わる。
                int moveSign = Math.Sign(m_lastMouseYposition - mouse.Y);

                //上下ともに移動がある時
                if (moveSign != 0)
                {
                    //左なら -1なので反転して true
                    //右なら 1なので反転して false
                    m_valueParameter.GetCurrentRandomRangeValue(moveSign == 1 ? false : true, true);
                }
                // Only mostly vertical moves count: at most 1 pixel horizontally and at least 1
                // vertically since the previous event. Example: reference Y 50 and current Y 47
                // give sign 1, so false is passed. The reference Y updates only inside this
                // branch, so rejected diagonal moves keep the old reference.
                m_lastMouseYposition = mouse.Y;
            }
        }
        #endregion

        //---------内側で描画を行うのに必要な部分ここから---------
        #region 描画用関数
        /// <summary>
        /// スライダーのベースラインを描画するメソッドです。
        /// </summary>
        /// <param name="g"> 描画用 </param>
        /// <param name="realPoint"> 画面上では見えないが、親に描画を行うので
        ///                          全体で見た時の座標を足したPoint構造体 </param>
        private void DrawBaseLine(Graphics g, Point realPoint)
        {
            // Skipped unlike the Paint path, which always draws the base line.
            if (m_bUseBaseLine)
            {
                g.DrawLine(m_baseLinePen, m_baseLine.Start.X + realPoint.X, m_baseLine.Start.Y + realPoint.Y, m_baseLine.End.X + realPoint.X, m_baseLine.End.Y + realPoint.Y);
            }
        }

        /// <summary>
        /// スライダーのスライドしてきた値ものラインを描画するメソッドです。
        /// </summary>
        /// <param name="g"> 描画用 </param>
        /// <param name="realPoint"> 画面上では見えないが、親に描画を行うので
        ///                          全体で見た時の座標を足したPoint構造体 </param>
        private void DrawSlideLine(Graphics g, Point realPoint)
        {
            // The filled part from the base start to the thumb, showing the current value.
            g.DrawLine(m_slideLinePen, m_thumbLine.Start.X + realPoint.X, m_thumbLine.Start.Y + realPoint.Y, m_thumbLine.End.X + realPoint.X, m_thumbLine.End.Y + realPoint.Y);
        }

        /// <summary>
        /// スライダのランダムレンジを描画するメソッドです。
        /// </summary>
        /// <param name="g"> 描画用 </param>
        /// <param name="realPoint"> 画面上では見えないが、親に描画を行うので
        ///                          全体で見た時の座標を足したPoint構造体 </param>
        private void DrawRandomRangeLine(Graphics g, Point realPoint)
        {
            // Range geometry is recomputed from the value parameter on every draw, so the lines
            // follow range changes made by keys or mouse without a separate call. The Paint path
            // does not recompute and draws the last stored lines.
            if (m_valueParameter.IsUseRandomRange)
            {
                ResetRandomRangeLine(m_valueParameter.CurrentRandomRangeLeftPosition, m_valueParameter.CurrentRandomRangeRightPosition);
                g.DrawLine(m_randomRangePen, m_randomRangeLeft.Start.X + realPoint.X, m_randomRangeLeft.Start.Y + realPoint.Y, m_randomRangeLeft.End.X + realPoint.X, m_randomRangeLeft.End.Y + realPoint.Y);
                g.DrawLine(m_randomRangePen, m_randomRangeRight.Start.X + realPoint.X, m_randomRangeRight.Start.Y + realPoint.Y, m_randomRangeRight.End.X + realPoint.X, m_randomRangeRight.End.Y + realPoint.Y);
            }
        }

        /// <summary>
        /// スライダのサムを描画するメソッドです。
        /// </summary>
        /// <param name="g"> 描画用 </param>
        /// <param name="realPoint"> 画面上では見えないが、親に描画を行うので
        ///                          全体で見た時の座標を足したPoint構造体 </param>
        private void DrawThumb(Graphics g, Point realPoint)
        {
            // Without an image, the thumb is a white circle whose diameter is the panel height. It
            // is centred horizontally on the thumb X, and its top is at the thumb Y.
            if (m_thumbImage == null)
            {
                g.FillEllipse(Brushes.White, m_thumbPoint.X + realPoint.X - m_pnlSlider.Height / 2, m_thumbPoint.Y + realPoint.Y, m_pnlSlider.Height, m_pnlSlider.Height); 
            }
            else
            {
                g.DrawImage(m_thumbImage, m_thumbPoint.X + realPoint.X - m_thumbImage.Width / 2, m_thumbPoint.Y + realPoint.Y, m_thumbImage.Width, m_thumbImage.Height); 
            }
        }

        /// <summary>
        /// スライダのラインの影を描くメソッドです。
        /// </summary>
        /// <param name="g"> 描画用 </param>
        /// <param name="realPoint"> 画面上では見えないが、親に描画を行うので
        ///                          全体で見た時の座標を足したPoint構造体 </param>
        private void DrawShadow(Graphics g, Point realPoint)
        {
            // Drawn over the full base line whether or not the base line itself is drawn.
            g.DrawLine(m_shadowPen, m_baseLine.Start.X + realPoint.X, m_baseLine.Start.Y + realPoint.Y, m_baseLine.End.X + realPoint.X, m_baseLine.End.Y + realPoint.Y);
        }

        /// <summary>
        /// スライダの名前を描くメソッドです。
        /// </summary>
        /// <param name="g"> 描画用 </param>
        private void DrawSliderName(Graphics g)
        {
            // The brush depends on whether the control has focus. The position adds only the
            // control and label locations; the panel offset does not apply to labels.
            g.DrawString(m_lblSliderName.Text, m_lblSliderName.Font, (Focused ? m_visualParameter.SelectedTextBrush : m_visualParameter.UnselectedTextBrush),
                         new PointF(Location.X + m_lblSliderName.Location.X, Location.Y + m_lblSliderName.Location.Y)); 
        }

        /// <summary>
        /// スライダの現在値を描くメソッドです。
        /// </summary>
        /// <param name="g"> 描画用 </param>
        /// <param name="currentValue"> 現在のスライダの値（バーの右上に描画する文字） </param>
        private void DrawCurrentValue(Graphics g, string currentValue)
        {
            // Numbers with a fraction are rounded to two decimals, and whole numbers are left as
            // written. Example: "3.14159" becomes "3.14", and "5" stays "5". Parsing uses the
            // current culture.
            if (currentValue != null)
            {
                float dval = 0;
                if (float.TryParse(currentValue, out dval))
                {
                    if (dval - Math.Floor(dval) != 0)
                    {
                        currentValue = Math.Round(dval, 2).ToString();
                    }
                }

                float width = g.MeasureString(currentValue, m_lblCurrentValue.Font).Width;
                // The text is shifted left by its measured width minus 15, so its right edge sits
                // near label X + 15. Example: a width of 40 draws it 25 pixels left of the label.
                width -= 15;
                g.DrawString(currentValue, m_lblCurrentValue.Font, Brushes.Black,
                             new PointF(Location.X + m_lblCurrentValue.Location.X - width, Location.Y + m_lblCurrentValue.Location.Y));
            }
            else
            {
                g.DrawString(currentValue, m_lblCurrentValue.Font, Brushes.Black,
                             new PointF(Location.X + m_lblCurrentValue.Location.X, Location.Y + m_lblCurrentValue.Location.Y));
            }
        }
        #endregion
        //---------内側で描画を行うのに必要な部分ここまで---------




        #region Event Method
        /// <summary>
        /// ロードイベントです。
        /// ここでRandomRangeSliderに必要な色の処理を行ったり、
        /// 状態の初期化を行ったりします。
        /// </summary>
        /// <param name="sender"> イベントを送ってきたオブジェクト </param>
        /// <param name="e"> イベント時に渡された引数 </param>
        private void NorvevikRandomRangeSlider_Load(object sender, EventArgs e)
        {
            // The visual parameter is applied first so the panel size is final before
            // GetStartAndEnd and CreatePens read its width and height.
            SetStyle(ControlStyles.SupportsTransparentBackColor, true);

            if (m_visualParameter != null)
            {
                Size = m_visualParameter.ControlSize;
                m_pnlSlider.Size = m_visualParameter.SliderSize;
                m_lblSliderName.Font = m_visualParameter.SliderNameFont;
                m_lblCurrentValue.Font = m_visualParameter.SliderValueFont;

                Location = m_visualParameter.ControlLocation;
                m_pnlSlider.Location = m_visualParameter.SliderLocation;
                m_lblCurrentValue.Location = m_visualParameter.SliderValueLocation;

                // Assigned before CreatePens, which then leaves these pens alone and builds only
                // any that are still null.
                m_baseLinePen = m_visualParameter.BaseLinePen;
                m_slideLinePen = m_visualParameter.SlidLinePen;
                m_randomRangePen = m_visualParameter.RandomRangeLinePen;
                m_shadowPen = m_visualParameter.ShadowPen;
                m_thumbImage = m_visualParameter.ThumbImage;

                //スライダの背景が存在する場合、ベースラインを使うかどうか
                if (m_visualParameter.SliderBackground != null)
                {
                    m_pnlSlider.BackgroundImage = m_visualParameter.SliderBackground;
                    m_bUseBaseLine = m_visualParameter.IsUseBaseLine;
                }
                else
                {
                    m_bUseBaseLine = true;
                }
            }

            // Without a value parameter, the thumb starts half the panel height from the left
            // edge.
            if (m_valueParameter == null)
            {
                //とりあえず大丈夫そうなのを入れとく
                m_thumbPoint = new Point(m_pnlSlider.Height / 2, 0);
            }
            else
            {
                // Must come before GetStartAndEnd, which builds the thumb and range lines from the
                // thumb X set here.
                ResetThumbPosition();
            }

            //始点、終点を計算
            GetStartAndEnd();
            // Computed after the base line exists; it is later used as a divisor and a scale.
            m_baseLineLength = GetLength(m_baseLine.Start, m_baseLine.End);
            CreatePens();
        }

        /// <summary>
        /// ペイントイベントです。
        /// 作成したペンを使って、RandomRangeSliderを描画する処理を行います。
        /// </summary>
        /// <param name="sender"> イベントを送ってきたオブジェクト </param>
        /// <param name="e"> イベント時に渡された引数 </param>
        private void m_pnlSlider_Paint(object sender, PaintEventArgs e)
        {
            // Self-painting path in panel coordinates with no offset. It draws the base and range
            // lines unconditionally, in the same layering order as DrawControl, without background
            // or text.
            e.Graphics.SmoothingMode = SmoothingMode.HighQuality;
            e.Graphics.DrawLine(m_baseLinePen, m_baseLine.Start, m_baseLine.End);
            e.Graphics.DrawLine(m_slideLinePen, m_thumbLine.Start, m_thumbLine.End);
            e.Graphics.DrawLine(m_randomRangePen, m_randomRangeLeft.Start, m_randomRangeLeft.End);
            e.Graphics.DrawLine(m_randomRangePen, m_randomRangeRight.Start, m_randomRangeRight.End);
            if (m_thumbImage != null)
            {
                e.Graphics.DrawImage(m_thumbImage, m_thumbPoint.X - m_thumbImage.Width / 2, m_thumbPoint.Y, m_thumbImage.Width, m_thumbImage.Height);
            }
            else
            {
                e.Graphics.FillEllipse(Brushes.White, m_thumbPoint.X - m_pnlSlider.Height / 2, m_thumbPoint.Y, m_pnlSlider.Height, m_pnlSlider.Height);
            }
            e.Graphics.DrawLine(m_shadowPen, m_baseLine.Start, m_baseLine.End);
        }

        /// <summary>
        /// マウス移動を捕らえるイベントです。
        /// 左クリック中のマウスの移動を捕らえて、サムのスライド、ランダムレンジの変更を行います。
        /// </summary>
        /// <param name="sender"> イベントを送ってきたオブジェクト </param>
        /// <param name="e"> イベント時に渡された引数 </param>
        private void m_pnlSlider_MouseMove(object sender, MouseEventArgs e)
        {
            // Only left-button drags act. Focus is taken because PreviewKeyDown ignores keys
            // unless the control is focused. Range adjustment runs in the same event that
            // ThumbSlide switched range mode on. The notification comes last so subscribers see
            // the updated thumb.
            if (e.Button == MouseButtons.Left)
            {
                this.Focus();
                //サムのスライド処理
                ThumbSlide(new Point(e.X, e.Y));
                m_thumbLine.End = new Point(m_thumbPoint.X, m_thumbLine.End.Y);

                if (m_bRandomRangeSlide)
                {
                    ResetRandomRange(new Point(e.X, e.Y));
                }
                if (m_bUseRefresh)
                {
                    Refresh(); 
                }

                CallSliderUpdate();
            }
            m_previousMousePosition = new Point(e.X, e.Y);
        }

        /// <summary>
        /// マウスクリックのイベントです。
        /// 左クリックの時に、サムのスライド、ランダムレンジの変更を行います。
        /// </summary>
        /// <param name="sender"> イベントを送ってきたオブジェクト </param>
        /// <param name="e"> イベント時に渡された引数 </param>
        private void m_pnlSlider_MouseClick(object sender, MouseEventArgs e)
        {
            // Same sequence as MouseMove, so a single click can move the thumb to the clicked X.
            if (e.Button == MouseButtons.Left)
            {
                this.Focus();
                //サムのスライド処理
                ThumbSlide(new Point(e.X, e.Y));
                m_thumbLine.End = new Point(m_thumbPoint.X, m_thumbLine.End.Y);

                if (m_bRandomRangeSlide)
                {
                    ResetRandomRange(new Point(e.X, e.Y));
                }

                if (m_bUseRefresh)
                {
                    Refresh(); 
                }

                CallSliderUpdate();
            }
            m_previousMousePosition = new Point(e.X, e.Y);
        }

        /// <summary>
        /// マウスキー操作のイベントです。
        /// キーボードの上下左右でランダムレンジとサムの移動が可能です
        /// </summary>
        /// <param name="sender"> イベントを送ってきたオブジェクト </param>
        /// <param name="e"> イベント時に渡された引数 </param>
        private void NorvevikRandomRangeSlider_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            // Keys are handled only while focused. Marking them as input keys lets arrows, Home
            // and End reach the switch instead of moving focus. Tab is excluded so focus can still
            // leave.
            if (!Focused)
            {
                return;
            }
            e.IsInputKey = true;

            if (e.KeyCode == Keys.Tab)
            {
                e.IsInputKey = false;
                return;
            }

            switch (e.KeyCode)
            {
                // Without Ctrl, the value steps up and the thumb is placed at SliderWidth times
                // the returned fraction plus the base start, then SliderMouseUp is raised as a
                // release would. With Ctrl, the range is adjusted with the same first argument an
                // upward drag uses. No Refresh happens here.
                case Keys.Right:
                    if (!e.Control)
                    {
                        m_thumbPoint.X = (int)(m_visualParameter.SliderWidth * m_valueParameter.StepUpValue());
                        m_thumbPoint.X += m_baseLine.Start.X;
                        m_thumbLine.End = new Point(m_thumbPoint.X, m_thumbLine.End.Y);

                        if (SliderMouseUp != null)
                        {
                            SliderMouseUp();
                        }
                    }
                    else
                    {
                        m_valueParameter.GetCurrentRandomRangeValue(false, false);
                    }

                    CallSliderUpdate();
                    break;

                // Mirror of Right. It steps the value down, or with Ctrl adjusts the range with
                // true, as a downward drag does.
                case Keys.Left:
                    if (!e.Control)
                    {
                        m_thumbPoint.X = (int)(m_visualParameter.SliderWidth * m_valueParameter.StepDownValeu());
                        m_thumbPoint.X += m_baseLine.Start.X;
                        m_thumbLine.End = new Point(m_thumbPoint.X, m_thumbLine.End.Y);

                        if (SliderMouseUp != null)
                        {
                            SliderMouseUp();
                        }
                    }
                    else
                    {
                        m_valueParameter.GetCurrentRandomRangeValue(true, false);
                    }

                    CallSliderUpdate();
                    break;

                // Up and Down act only with Ctrl: Up calls RandomRangeAll and Down calls
                // RandomRangeClear. Without Ctrl they are still claimed as input keys but change
                // nothing.
                case Keys.Up:
                    if (e.Control)
                    {
                        m_valueParameter.RandomRangeAll();
                        CallSliderUpdate();
                    }
                    break;

                case Keys.Down:
                    if (e.Control)
                    {
                        m_valueParameter.RandomRangeClear();
                        CallSliderUpdate();
                    }
                    break;

                // Home and End jump the thumb to the first or last value, or with Ctrl call the
                // left or right range method. Unlike the arrow keys, they do not raise
                // SliderMouseUp.
                case Keys.Home:
                    if (!e.Control)
                    {
                        m_thumbPoint.X = (int)(m_visualParameter.SliderWidth * m_valueParameter.GoToFirst());
                        m_thumbPoint.X += m_baseLine.Start.X;
                        m_thumbLine.End = new Point(m_thumbPoint.X, m_thumbLine.End.Y);
                    }
                    else
                    {
                        m_valueParameter.RandomRangeLeftAll();
                    }

                    CallSliderUpdate();
                    break;

                case Keys.End:
                    if (!e.Control)
                    {
                        m_thumbPoint.X = (int)(m_visualParameter.SliderWidth * m_valueParameter.GoToLast());
                        m_thumbPoint.X += m_baseLine.Start.X;
                        m_thumbLine.End = new Point(m_thumbPoint.X, m_thumbLine.End.Y);
                    }
                    else
                    {
                        m_valueParameter.RandomRangeRightAll();
                    }

                    CallSliderUpdate();
                    break;
            }
        }

        /// <summary>
        /// マウスの左クリックを開放したときのイベントです。
        /// </summary>
        /// <param name="sender"> イベントを送ってきたオブジェクト </param>
        /// <param name="e"> イベント時に渡された引数 </param>
        private void m_pnlSlider_MouseUp(object sender, MouseEventArgs e)
        {
            // Notifies subscribers and leaves range mode, so the next drag starts as a thumb slide
            // again.
            if (e.Button == MouseButtons.Left)
            {
                if (SliderMouseUp != null)
                {
                    SliderMouseUp();
                }
                m_bRandomRangeSlide = false;
            }
        }
        #endregion
    }
}

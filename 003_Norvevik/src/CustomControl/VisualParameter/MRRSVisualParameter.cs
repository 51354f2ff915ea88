/*
 * Holds the layout numbers, fonts, pens, brushes and images a slider control uses to draw its
 * name, bar, value text and thumb. A caller fills it through the Set methods, and their order
 * matters. SetSize resets and computes the control and slider sizes, so SetThumbImage must follow
 * it, because it adds to those sizes. SetBaseLineStyle records the line cap that every later pen
 * setter copies. The gradient setters read the slider height, so they should run after SetSize,
 * and after SetThumbImage if the thumb is to set the height.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Norvevik.CustomControl;
using Norvevik.CustomControl.VisualParameter;
using Norvevik.CustomControl.ValueParameter;

namespace Norvevik.CustomControl.VisualParameter
{
    public class MRRSVisualParameter
    {
        /// <summary>
        /// Read through IsSetParamter; the constructor starts it at false.
        /// </summary>
        private bool m_bSetParameter;

        /// <summary>
        /// Total drawing area: the name text height plus the taller of the slider and value text,
        /// and the slider width plus the value text width. SetThumbImage can grow it further.
        /// </summary>
        private Size m_controlSize;
        private Size m_sliderSize;

        private Font m_sliderNameFont;
        private Font m_sliderValueFont;

        /// <summary>
        /// Only SetLocation sets this. The slider and value locations below are computed from the
        /// origin (0, 0) and do not include this point.
        /// </summary>
        private Point m_controlLocation;
        private Point m_sliderLocation;
        private Point m_sliderValueLocation;

        /// <summary>
        /// Copied from SetBaseLineStyle into every pen made afterwards. Until that call it keeps
        /// the enum default, LineCap.Flat, so pens made earlier get flat ends.
        /// </summary>
        private System.Drawing.Drawing2D.LineCap m_lineCap;
        private Pen m_baseLinePen;
        private Pen m_slidLinePen;
        private Pen m_randomRangeLinePen;
        private Pen m_shadowPen;

        private Image m_thumbImage;
        private Image m_sliderBackground;

        /// <summary>
        /// Starts false and changes only through SetSliderBackgroundImage.
        /// </summary>
        private bool m_bUseBaseLine = false;

        private string m_sliderName;
        /// <summary>
        /// Set to the width passed to SetSize. Unlike SliderSize.Width, SetThumbImage does not
        /// widen it, so the two can differ.
        /// </summary>
        private int m_sliderWidth;

        /// <summary>
        /// These stay null until SetTextBrushes runs.
        /// </summary>
        SolidBrush m_selectedTextBrush;
        SolidBrush m_unselectedTextBrush;

        /// <summary>
        /// 各パラメータが正しく設定されたかどうかを示す値を取得します
        /// </summary>
        public bool IsSetParamter
        {
            get { return m_bSetParameter; }
        }

        /// <summary>
        /// コントロール部分のサイズを取得します
        /// </summary>
        public Size ControlSize
        {
            get { return m_controlSize; }
        }

        /// <summary>
        /// バー部分のサイズを取得します
        /// </summary>
        public Size SliderSize
        {
            get { return m_sliderSize; }
        }

        /// <summary>
        /// バー項目名(ex.LFO RATE)の部分のフォントを取得します
        /// </summary>
        public Font SliderNameFont
        {
            get { return m_sliderNameFont; }
        }

        /// <summary>
        /// バー値(ex.0.1)の部分のフォントを取得します
        /// </summary>
        public Font SliderValueFont
        {
            get { return m_sliderValueFont; }
        }

        /// <summary>
        /// コントロール部分の左上座標を取得します
        /// </summary>
        public Point ControlLocation
        {
            get { return m_controlLocation; }
        }

        /// <summary>
        /// バー（スライダ）部分の左上座標を取得します
        /// </summary>
        public Point SliderLocation
        {
            get { return m_sliderLocation; }
        }

        /// <summary>
        /// バー値(ex.0.1)描画部分の左上座標
        /// </summary>
        /// <remarks>
        /// スライダのバー部分のみを書き換える処理はありますが、
        /// 値部分は書き換えが無いため、この座標は不変です。
        /// </remarks>
        public Point SliderValueLocation
        {
            get { return m_sliderValueLocation; }
        }

        /// <summary>
        /// 基準線を描画するPenを取得します
        /// </summary>
        /// <remarks>
        /// Penの作成は、各パラメータを取得した直後に行われます。
        /// そのため、この段階でPenの作り直しを行う意味はほとんどありません。
        /// </remarks>
        public Pen BaseLinePen
        {
            get { return m_baseLinePen; }
        }

        /// <summary>
        /// バー（スライダ）を描画するPenを取得します
        /// </summary>
        public Pen SlidLinePen
        {
            get { return m_slidLinePen; }
        }

        /// <summary>
        /// ランダム範囲を描画するPenを取得します
        /// </summary>
        public Pen RandomRangeLinePen
        {
            get { return m_randomRangeLinePen; }
        }

        /// <summary>
        /// 指定したバー（スライダ）から見たバー（スライダ）末端の影を描画するPenを取得します
        /// </summary>
        /// <remarks>
        /// ShadowPenは少々特別で、
        /// 内部で参照元を変更させた際に、影の算出アルゴリズムの都合上、
        /// 各パラメータの再設定を要求してしまいます。
        /// </remarks>
        public Pen ShadowPen
        {
            get { return m_shadowPen; }
        }

        /// <summary>
        /// バー（スライダ）末端部分の画像を取得します
        /// </summary>
        public Image ThumbImage
        {
            get { return m_thumbImage; }
        }

        /// <summary>
        /// スライダの名前を取得・設定します
        /// </summary>
        public string SliderName
        {
            get { return m_sliderName; }
            set { m_sliderName = value; }
        }

        /// <summary>
        /// 基準線描画に必要な線幅を取得します
        /// </summary>
        public Int32 SliderWidth
        {
            get { return m_sliderWidth; }
        }

        /// <summary>
        /// スライダ背景図形を描画するパレットを取得します
        /// </summary>
        public Image SliderBackground
        {
            get { return m_sliderBackground; }
        }

        /// <summary>
        /// 基準線を使うかどうかを示す値を取得します
        /// </summary>
        public bool IsUseBaseLine
        {
            get { return m_bUseBaseLine; }
        }

        /// <summary>
        /// 選択時文字ブラシを取得します
        /// </summary>
        public Brush SelectedTextBrush
        {
            get { return m_selectedTextBrush; }
        }

        /// <summary>
        /// 未選択時文字ブラシを取得します
        /// </summary>
        public Brush UnselectedTextBrush
        {
            get { return m_unselectedTextBrush; }
        }

        /// <summary>
        /// MRRSVisualParameterクラスを初期化します
        /// </summary>
        public MRRSVisualParameter()
        {
            // Pens, fonts and brushes also stay null until their Set methods run, so drawing code
            // needs those calls first.
            m_bSetParameter = false;
            m_thumbImage = null;
            m_sliderBackground = null;
        }

        /// <summary>
        /// コントロール部分の左上座標を設定します
        /// </summary>
        /// <param name="controlLocation">座標</param>
        public void SetLocation(Point controlLocation)
        {
            // Stores the point only. The slider and value locations are not moved by it.
            this.m_controlLocation = controlLocation;
        }

        /// <summary>
        /// スライダバー部分のサイズとフォントを設定します
        /// </summary>
        /// <remarks>
        /// スライダバー項目名、スライダバー部分、スライダバー値部分
        /// </remarks>
        /// <param name="sliderSize"></param>
        /// <param name="font"></param>
        /// <param name="sliderNameFontSize"></param>
        /// <param name="sliderValueFontSize"></param>
        public void SetSize(Size sliderSize, Font font, int sliderNameFontSize, int sliderValueFontSize)
        {
            // Resets the size to zero so a repeated SetSize call does not pile onto the height
            // added below.
            m_controlSize = new Size(0, 0);
            m_sliderSize = sliderSize;
            m_sliderWidth = sliderSize.Width;
            // The integer sizes are font sizes in points, the default unit of this Font
            // constructor, and keep the passed font's family only.
            m_sliderNameFont = new Font(font.FontFamily, sliderNameFontSize);
            m_sliderValueFont = new Font(font.FontFamily, sliderValueFontSize);

            // スライダバー名以下を書くのに最低限必要な領域
            m_controlSize.Height += TextRenderer.MeasureText("ABCDEFGHIJKLMNOPQRSTUVWXYZ", m_sliderNameFont).Height;
            // バーの描画場所はバー名の下
            m_sliderLocation = new Point(0, m_controlSize.Height);

            // スライダ値以下を書くのに最低限必要な領域はスライダバーの値かスライダ値のうち大きい方
            Size sliderValueSize = TextRenderer.MeasureText("0123456789.", m_sliderValueFont);
            // The lower row must fit both the bar and the value digits, so it takes the taller
            // one. For example, name text 16 px high, slider 10 px and value text 14 px give a
            // height of 16 + 14 = 30, with the slider placed at (0, 16).
            m_controlSize.Height += sliderSize.Height >= sliderValueSize.Height ? sliderSize.Height : sliderValueSize.Height;
            // The value text sits to the right of the bar. A 200 px slider and 80 px wide digit
            // text give a width of 280.
            m_controlSize.Width = sliderSize.Width + sliderValueSize.Width;
            // スライダ値の描画場所はバーの右方向
            m_sliderValueLocation = new Point(sliderSize.Width, 0);
        }

        public void SetSize(Size sliderSize, FontFamily fontFamily, int sliderNameFontSize, int sliderValueFontSize)
        {
            m_controlSize = new Size(0, 0);
            m_sliderSize = sliderSize;
            m_sliderWidth = sliderSize.Width;
            // Same layout steps as the Font overload, but both fonts are bold and built from a
            // family alone.
            m_sliderNameFont = new Font(fontFamily, sliderNameFontSize, FontStyle.Bold);
            m_sliderValueFont = new Font(fontFamily, sliderValueFontSize, FontStyle.Bold);

            // スライダバー名以下を書くのに最低限必要な領域
            m_controlSize.Height += TextRenderer.MeasureText("ABCDEFGHIJKLMNOPQRSTUVWXYZ", m_sliderNameFont).Height;
            // バーの描画場所はバー名の下
            m_sliderLocation = new Point(0, m_controlSize.Height);

            // スライダ値以下を書くのに最低限必要な領域はスライダバーの値かスライダ値のうち大きい方
            Size sliderValueSize = TextRenderer.MeasureText("0123456789.", m_sliderValueFont);
            m_controlSize.Height += sliderSize.Height >= sliderValueSize.Height ? sliderSize.Height : sliderValueSize.Height;
            m_controlSize.Width = sliderSize.Width + sliderValueSize.Width;
            // スライダ値の描画場所はバーの右方向
            m_sliderValueLocation = new Point(sliderSize.Width, 0);
        }

        /// <summary>
        /// 基準線の描画に使用するペンのスタイルを指定します
        /// </summary>
        /// <param name="color">ペンの色</param>
        /// <param name="penWidth">ペンの幅</param>
        /// <param name="lineCap">線の端点スタイル</param>
        public void SetBaseLineStyle(Color color, Int32 penWidth, System.Drawing.Drawing2D.LineCap lineCap)
        {
            // The cap goes on both ends and is also remembered, so the slide, random range and
            // shadow pens made later match it.
            m_baseLinePen = new Pen(color, penWidth);
            m_baseLinePen.StartCap = lineCap;
            m_baseLinePen.EndCap = lineCap;
            m_lineCap = lineCap;
        }

        public void SetSlidLineStyle(Color color, Int32 penWidth)
        {
            // Takes m_lineCap at this moment, so SetBaseLineStyle has to come first for matching
            // ends.
            m_slidLinePen = new Pen(color, penWidth);
            // パラメータは基準線に合わせます
            m_slidLinePen.StartCap = m_lineCap;
            m_slidLinePen.EndCap = m_lineCap;
        }

        public void SetSlidLineStyle(Color gradientStartColor, Color gradientEndColor, Int32 penWidth)
        {
            // The gradient runs vertically from y = 0 to the current slider height. With the
            // default tile wrap mode, it repeats past that height. With a height of 10, a point at
            // y = 15 gets the colour of y = 5.
            System.Drawing.Drawing2D.LinearGradientBrush brush = new System.Drawing.Drawing2D.LinearGradientBrush(new Point(0, 0), new Point(0, m_sliderSize.Height), gradientStartColor, gradientEndColor);
            m_slidLinePen = new Pen(brush, penWidth);
            // パラメータは基準線に合わせます
            m_slidLinePen.StartCap = m_lineCap;
            m_slidLinePen.EndCap = m_lineCap;
        }

        public void SetRandomRangeLineStyle(Color color, Int32 penWidth)
        {
            // Solid version. The caps follow the base line in the same way as the slide pen.
            m_randomRangeLinePen = new Pen(color, penWidth);
            // パラメータは基準線に合わせます
            m_randomRangeLinePen.StartCap = m_lineCap;
            m_randomRangeLinePen.EndCap = m_lineCap;
        }

        public void SetRandomRangeLineStyle(Color gradientStartColor, Color gradientEndColor, Int32 penWidth)
        {
            // The vertical gradient is sized from the slider height at call time. A later
            // SetThumbImage height change does not resize it.
            System.Drawing.Drawing2D.LinearGradientBrush brush = new System.Drawing.Drawing2D.LinearGradientBrush(new Point(0, 0), new Point(0, m_sliderSize.Height), gradientStartColor, gradientEndColor);
            m_randomRangeLinePen = new Pen(brush, penWidth);
            // パラメータは基準線に合わせます
            m_randomRangeLinePen.StartCap = m_lineCap;
            m_randomRangeLinePen.EndCap = m_lineCap;
        }

        public void SetShadowStyle(Color color, int penWidth)
        {
            // Fades from the given colour at the top to fully transparent at the slider height.
            System.Drawing.Drawing2D.LinearGradientBrush brush = new System.Drawing.Drawing2D.LinearGradientBrush(new Point(0, 0), new Point(0, m_sliderSize.Height), color, Color.Transparent);
            m_shadowPen = new Pen(brush, penWidth);

            // パラメータは基準線に合わせます
            m_shadowPen.StartCap = m_lineCap;
            m_shadowPen.EndCap = m_lineCap;
        }

        public void SetShadowStyle(Color shadowStartColor, Color shadowEndColor, int penWidth)
        {
            // Same as the single-colour shadow, but with an explicit end colour instead of
            // transparent.
            System.Drawing.Drawing2D.LinearGradientBrush brush = new System.Drawing.Drawing2D.LinearGradientBrush(new Point(0, 0), new Point(0, m_sliderSize.Height), shadowStartColor, shadowEndColor);
            m_shadowPen = new Pen(brush, penWidth);

            // パラメータは基準線に合わせます
            m_shadowPen.StartCap = m_lineCap;
            m_shadowPen.EndCap = m_lineCap;
        }

        public void SetThumbImage(Image image, bool IsSyncSliderHeightFromImageHeight)
        {
            m_thumbImage = image;
            // When the flag is set, the image must not be null, because its size is read at once.
            // Each call with the flag set adds the thumb size again.
            if (IsSyncSliderHeightFromImageHeight)
            {
                // Example: a 20 x 24 thumb adds 12 to the control height (24 / 2; odd heights
                // round down, so 25 also gives 12). The slider height is replaced by 24, and both
                // widths grow by 20. SliderWidth and the slider and value locations stay as
                // SetSize left them.
                m_controlSize.Height += (m_thumbImage.Height / 2);
                m_sliderSize.Height = m_thumbImage.Height;
                m_controlSize.Width += m_thumbImage.Width;
                m_sliderSize.Width += m_thumbImage.Width;
            }
        }

        /// <summary>
        /// Stores the image and sets IsUseBaseLine from the given flag.
        /// </summary>
        public void SetSliderBackgroundImage(Image image, bool isUseBaseLine)
        {
            m_sliderBackground = image;
            m_bUseBaseLine = isUseBaseLine;
        }

        public void SetTextBrushes(Color selectedTextColor, Color unselectedTextColor)
        {
            // Each call replaces both brushes with new ones of the given colours.
            m_selectedTextBrush = new SolidBrush(selectedTextColor);
            m_unselectedTextBrush = new SolidBrush(unselectedTextColor);
        }
    }
}

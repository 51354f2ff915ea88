/*
 * Models one slider value as an integer step from 0 to a last step. The step is shown either as a
 * number between a minimum and maximum or as one of a list of strings. A random range is kept with
 * it as step counts to the left and right of the current step. Both constructors go through Init
 * and then ResetParameter, and every move of the value goes through MoveTo. Every change of the
 * range except clearing and the position setters ends in LimitRandomRange, which keeps it inside
 * the slider and under the per-side limit; positions 0..1 are derived from steps, not stored.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Norvevik.CustomControl.ValueParameter
{
    /// <summary>
    /// スライダーの値を表します。値はステップ 0..LastStep の格子に乗り、位置は step / LastStep (0..1)
    /// です。ランダムレンジは現在のステップから左右に何ステップ広がるかで持ちます。
    /// </summary>
    public class MRRSValueParameter
    {
        private string m_name;
        private float m_minValue;
        private float m_maxValue;
        private bool m_bInteger;
        private List<string> m_stepStrings;

        private int m_lastStep;
        private int m_defaultStep;
        private int m_currentStep;
        // ランダムレンジ: 現在のステップから左/右に広がるステップ数
        private int m_randomRangeLeft;
        private int m_randomRangeRight;
        // ランダムレンジの片側の上限と、マウス操作1回で変わる幅 (スライダー全体に対する%)
        private float m_randomRangeLimitPercent;
        private float m_randomRangeStepPercent;
        private bool m_bRandomRangeAll;

        /// <summary>
        /// sliderWidth はスライダーの長さ (ピクセル) で、値はそれに依らず位置 0..1 で表します。
        /// 数値のスライダー。def, max, min は表示値で、steps はステップ数 (最後のステップの番号) です。
        /// isRandomRangeAll が true なら、ランダムレンジはスライダー全体から始まります。
        /// </summary>
        public MRRSValueParameter(string name, int sliderWidth, float def, float max, float min, float steps, float randomRangeLimitPercent, float randomRangeStepPercent, bool isInteger, bool isRandomRangeAll)
        {
            // A negative step count becomes 0, which leaves a single step, and the fraction is
            // dropped, so 20.7 gives a last step of 20.
            Init(name, Math.Max(0, (int)steps), randomRangeLimitPercent, randomRangeStepPercent, isRandomRangeAll);
            m_minValue = min;
            m_maxValue = max;
            m_bInteger = isInteger;
            // Maps the displayed default onto the grid, rounded to the nearest step: min 0, max
            // 10, steps 20 and def 2.5 give 2.5 / 10 * 20 = 5. Equal min and max would divide by
            // zero, so that case uses step 0.
            m_defaultStep = (max == min) ? 0 : ClampStep((int)Math.Round((def - min) / (max - min) * m_lastStep));
            ResetParameter();
        }

        /// <summary>
        /// 文字列のスライダー。ステップごとに stepStrings の1つを表示し、def はその1つです。
        /// </summary>
        public MRRSValueParameter(string name, int sliderWidth, string def, List<string> stepStrings, float randomRangeLimitPercent, float randomRangeStepPercent, bool isRandomRangeAll)
        {
            // An empty list also gives a last step of 0.
            Init(name, Math.Max(0, stepStrings.Count - 1), randomRangeLimitPercent, randomRangeStepPercent, isRandomRangeAll);
            m_stepStrings = stepStrings;
            // IndexOf returns -1 when def is not in the list, and that falls back to the first
            // step.
            m_defaultStep = Math.Max(0, stepStrings.IndexOf(def));
            ResetParameter();
        }

        private void Init(string name, int lastStep, float randomRangeLimitPercent, float randomRangeStepPercent, bool isRandomRangeAll)
        {
            m_name = name;
            m_lastStep = lastStep;
            m_randomRangeLimitPercent = randomRangeLimitPercent;
            m_randomRangeStepPercent = randomRangeStepPercent;
            m_bRandomRangeAll = isRandomRangeAll;
        }

        #region Properties
        public string Name
        {
            get { return m_name; }
        }

        /// <summary>
        /// 現在のステップの表示値: 文字列、整数、または実数です。
        /// </summary>
        public string CurrentValue
        {
            get
            {
                if (m_stepStrings != null)
                {
                    // An empty list has no step to show, so the empty string is returned instead
                    // of indexing into it.
                    return m_stepStrings.Count == 0 ? "" : m_stepStrings[m_currentStep];
                }
                // Interpolates from the position: with min 0, max 10 and step 5 of 20, the
                // position is 0.25 and the value is 2.5. Math.Round rounds halves to even, so an
                // integer slider shows 2 for 2.5.
                float value = m_minValue + (m_maxValue - m_minValue) * CurrentPostion;
                return m_bInteger ? ((int)Math.Round(value)).ToString(CultureInfo.CurrentCulture) : value.ToString(CultureInfo.CurrentCulture);
            }
        }

        public float CurrentPostion
        {
            get { return ToPosition(m_currentStep); }
        }

        public int CurrentStep
        {
            get { return m_currentStep; }
        }

        /// <summary>
        /// 整数か文字列のように、値が飛び飛びのスライダーかどうか。
        /// </summary>
        public bool IsStep
        {
            get { return m_bInteger || m_stepStrings != null; }
        }

        public bool IsUseRandomRange
        {
            get { return m_randomRangeLeft != 0 || m_randomRangeRight != 0; }
        }

        public int CurrentRandomRangeLeftIndex
        {
            get { return m_randomRangeLeft; }
        }

        public int CurrentRandomRangeRightIndex
        {
            get { return m_randomRangeRight; }
        }

        /// <summary>
        /// ランダムレンジ左端の位置 (0..1)。設定すると現在のステップから左の幅になります。
        /// </summary>
        public float CurrentRandomRangeLeftPosition
        {
            get { return ToPosition(m_currentStep - m_randomRangeLeft); }
            // The width is the distance from the nearest step at the given position to the current
            // step, and a position right of the current step gives 0. Unlike the other range
            // changes, this does not pass through LimitRandomRange.
            set { m_randomRangeLeft = Math.Max(0, m_currentStep - ToStep(value)); }
        }

        /// <summary>
        /// ランダムレンジ右端の位置 (0..1)。
        /// </summary>
        public float CurrentRandomRangeRightPosition
        {
            get { return ToPosition(m_currentStep + m_randomRangeRight); }
            // Mirrors the left setter: a position left of the current step gives a width of 0.
            set { m_randomRangeRight = Math.Max(0, ToStep(value) - m_currentStep); }
        }
        #endregion

        #region Value
        /// <summary>
        /// 位置 (0..1) を一番近いステップに合わせ、その位置を返します。
        /// ランダムレンジは、isKeepingRandomRange なら両端の位置のまま、そうでなければ値と一緒に動きます。
        /// </summary>
        public float GetCurrentPosition(float position, bool isKeepingRandomRange)
        {
            return MoveTo(ToStep(position), isKeepingRandomRange);
        }

        /// <summary>
        /// ランダムに選ばれたステップに値を置きます。ランダムレンジの両端は動きません。
        /// </summary>
        public void SetRandomRangeThumbPosition(int step)
        {
            MoveTo(step, true);
        }

        public float StepUpValue()
        {
            return MoveTo(m_currentStep + 1, false);
        }

        public float StepDownValeu()
        {
            return MoveTo(m_currentStep - 1, false);
        }

        public float GoToFirst()
        {
            return MoveTo(0, false);
        }

        public float GoToLast()
        {
            return MoveTo(m_lastStep, false);
        }

        /// <summary>
        /// 初期値に戻し、ランダムレンジも最初の状態にします。
        /// </summary>
        public void ResetParameter()
        {
            // The step is reset first because RandomRangeAll measures both sides from it.
            m_currentStep = m_defaultStep;
            if (m_bRandomRangeAll)
            {
                RandomRangeAll();
            }
            else
            {
                RandomRangeClear();
            }
        }

        private float MoveTo(int step, bool isKeepingRandomRange)
        {
            // The absolute ends of the range are taken before the step changes, so they can be
            // restored around the new step.
            int left = m_currentStep - m_randomRangeLeft;
            int right = m_currentStep + m_randomRangeRight;
            m_currentStep = ClampStep(step);
            if (isKeepingRandomRange)
            {
                // Example: step 5 with left 2 and right 3 has ends 3 and 8; moving to 7 while
                // keeping gives left 4 and right 1. Moving past an end makes that side 0.
                m_randomRangeLeft = Math.Max(0, m_currentStep - left);
                m_randomRangeRight = Math.Max(0, right - m_currentStep);
            }
            // Without keeping, the widths stay the same and the range moves with the value, so
            // this trims any side that now runs past either end of the slider.
            LimitRandomRange();
            return CurrentPostion;
        }
        #endregion

        #region Random range
        /// <summary>
        /// ランダムレンジを両側に1段広げる (isNarrowing が false) か狭めます。マウスでは1段が
        /// スライダーの randomRangeStepPercent %、キーボードでは1ステップです。
        /// </summary>
        public void GetCurrentRandomRangeValue(bool isNarrowing, bool isMouse)
        {
            // A mouse step is the given percent of the slider and at least one step: a last step
            // of 20 and 10 % give 2.
            int amount = isMouse ? Math.Max(1, (int)Math.Round(m_lastStep * m_randomRangeStepPercent / 100f)) : 1;
            if (isNarrowing)
            {
                amount = -amount;
            }
            // Both sides change by the same amount and each is floored at 0, so narrowing can
            // empty one side while the other keeps a width.
            m_randomRangeLeft = Math.Max(0, m_randomRangeLeft + amount);
            m_randomRangeRight = Math.Max(0, m_randomRangeRight + amount);
            LimitRandomRange();
        }

        public void RandomRangeAll()
        {
            // The widths reach to step 0 and to the last step, and LimitRandomRange then cuts each
            // side to the percent limit.
            m_randomRangeLeft = m_currentStep;
            m_randomRangeRight = m_lastStep - m_currentStep;
            LimitRandomRange();
        }

        public void RandomRangeClear()
        {
            // Zero widths cannot exceed the limits, so no trimming is needed here.
            m_randomRangeLeft = 0;
            m_randomRangeRight = 0;
        }

        public void RandomRangeLeftAll()
        {
            m_randomRangeLeft = m_currentStep;
            LimitRandomRange();
        }

        public void RandomRangeRightAll()
        {
            m_randomRangeRight = m_lastStep - m_currentStep;
            LimitRandomRange();
        }

        /// <summary>
        /// ランダムレンジ内のステップを1つ返します。レンジがなければ int.MaxValue です。
        /// </summary>
        public int GetRandomStep(Random random)
        {
            if (!IsUseRandomRange)
            {
                return int.MaxValue;
            }
            // Random.Next excludes its upper bound, hence the +1: step 5 with left 2 and right 3
            // draws from 3 to 8.
            return random.Next(m_currentStep - m_randomRangeLeft, m_currentStep + m_randomRangeRight + 1);
        }

        /// <summary>
        /// レンジはスライダーの中に収まり、片側は randomRangeLimitPercent % を超えません。
        /// </summary>
        private void LimitRandomRange()
        {
            // Example: a last step of 20 and a 25 % limit give 5, so each side keeps at most 5
            // steps and never crosses 0 or the last step.
            int limit = (int)Math.Round(m_lastStep * m_randomRangeLimitPercent / 100f);
            m_randomRangeLeft = Math.Min(m_randomRangeLeft, Math.Min(limit, m_currentStep));
            m_randomRangeRight = Math.Min(m_randomRangeRight, Math.Min(limit, m_lastStep - m_currentStep));
        }
        #endregion

        private int ClampStep(int step)
        {
            return Math.Max(0, Math.Min(m_lastStep, step));
        }

        private int ToStep(float position)
        {
            // Rounds to the nearest grid step: position 0.26 on 20 steps is 5.2, which becomes
            // step 5, and positions outside 0..1 are clamped.
            return ClampStep((int)Math.Round(position * m_lastStep));
        }

        private float ToPosition(int step)
        {
            // A single-step slider has a last step of 0, so it reports position 0 instead of
            // dividing by zero.
            return m_lastStep == 0 ? 0f : (float)step / m_lastStep;
        }
    }
}

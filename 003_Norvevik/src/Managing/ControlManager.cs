/*
 * Creates and caches one set of random-range sliders per sound and hands back a sound's sliders on
 * request. AddControls builds each slider from a value and visual parameter pair and attaches the
 * caller's update and mouse-up handlers. GetControls later finds the sliders by the sound-name
 * part of their key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using Norvevik.CustomControl;
using Norvevik.CustomControl.ValueParameter;
using Norvevik.CustomControl.VisualParameter;

namespace Norvevik.Managing
{
    public class ControlManager
    {
        /// <summary>
        /// Each key is the sound name, a dot, then the slider name. Lookups compare only the text
        /// before the first dot.
        /// </summary>
        private Dictionary<string, NorvevikRandomRangeSlider> m_trrsDictionay;

        public ControlManager()
        {
            m_trrsDictionay = new Dictionary<string, NorvevikRandomRangeSlider>();
        }

        public void AddControls(string soundName, List<Tuple<MRRSValueParameter, MRRSVisualParameter>> parameterList, SliderUpdateEventHandler sliderUpdateEvent, SliderEventHandler sliderMouseUpEvent)
        {
            int sameNameCount = 0;
            foreach (string key in this.m_trrsDictionay.Keys.ToList())
            {
                if (key.Split('.').First().Equals(soundName))
                {
                    sameNameCount++;
                }
            }
            // If any key already belongs to this sound, the whole call is skipped. A sound's
            // sliders are therefore created once, and later parameter lists for it are ignored.
            if (sameNameCount != 0)
            {
                return;
            }

            foreach (Tuple<MRRSValueParameter,MRRSVisualParameter> parameter in parameterList)
			{
				NorvevikRandomRangeSlider slider = new NorvevikRandomRangeSlider(parameter.Item2);
				slider.BackColor = Color.Transparent;
				slider.Enabled = true;
				slider.Visible = true;
				slider.MRRS_Name = parameter.Item2.SliderName;
				slider.ValueParameter = parameter.Item1;
				slider.SliderUpdate += sliderUpdateEvent;
				slider.SliderMouseUp += sliderMouseUpEvent;
				slider.CurrentValueText = parameter.Item1.CurrentValue.ToString();
				// Slider names must be distinct within one list, because Dictionary.Add throws on
				// a repeated key.
				this.m_trrsDictionay.Add(soundName + @"."+parameter.Item2.SliderName, slider);
			}
        }

        public List<NorvevikRandomRangeSlider> GetControls(string selectionSoundName)
        {
            List<NorvevikRandomRangeSlider> trrsList = new List<NorvevikRandomRangeSlider>();

            // An empty sound name returns an empty list without scanning.
            if (selectionSoundName == string.Empty)
            {
                return trrsList;
            }

            foreach (KeyValuePair<string, NorvevikRandomRangeSlider> dict in this.m_trrsDictionay)
            {
                if (dict.Key.Split('.').First().Equals(selectionSoundName))
                {
                    trrsList.Add(dict.Value);
                }
            }
            return trrsList;
        }
    }



}

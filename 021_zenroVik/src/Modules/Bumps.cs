/*
 * Generates a gated pulse train. Each cycle draws a random spacing in samples, holds a constant
 * height for the first part of that spacing and outputs zero for the rest. The spacing comes from
 * ModulesUtils.NextInterval driven by the density, and the width and height come from two further
 * Random instances.
 */
using System;

namespace zenroVik.Modules
{
    public class Bumps
    {
        public Bumps()
        {
            Init();
        }

        /// <summary>
        /// Init runs first and sets only the random generators and the index, so the values
        /// assigned after it are not overwritten.
        /// </summary>
        public Bumps( uint density, uint width, bool linkHeightToWidth )
        {
            Init();
            m_bumpsDensity = density;
            m_bumpsWidth = width;
            m_bumpsHeightLinkedToWidth = linkHeightToWidth;
        }

        private void Init()
        {
            m_random1 = new Random();
            m_random2 = new Random();
            m_random3 = new Random();
            
            m_indexInBump = 0;
        }

        public float Tick()
        {
            // Both counters start at zero, so the first Tick draws a bump immediately; each later
            // bump starts once the index reaches the drawn spacing.
            if( m_samplesToNextBump <= m_indexInBump)
            {
                m_samplesToNextBump =  (uint)ModulesUtils.NextInterval( ref m_random1, m_bumpsDensity / Settings.SampleRate );

                // The width is half the spacing plus a random share of up to m_bumpsWidth percent
                // of it; a spacing of 2000 with width 45 gives between 1000 and 1900 samples.
                m_bumpWidth = (uint)( m_samplesToNextBump/2 + ( m_samplesToNextBump* m_random2.NextDouble() * ( (float)m_bumpsWidth  / 100.0f ) )) ;
                if( m_bumpsHeightLinkedToWidth )
                {
                    // Height is the width divided by the nominal spacing SampleRate / density,
                    // capped at 1, so wider bumps are taller.
                    m_bumpHeight = (float)m_bumpWidth  /(  Settings.SampleRate / m_bumpsDensity );
                    if( m_bumpHeight > 1 )
                    {
                        m_bumpHeight = 1.0f;
                    }
                }
                else
                {
                    m_bumpHeight = (float)m_random3.NextDouble() ;
                }
                m_indexInBump = 0;
            }

            float retValue;
            // The index keeps counting past the width, so Tick returns zero until the next bump is
            // drawn.
            if (m_indexInBump >= m_bumpWidth)
            {
                retValue = 0;
                
            }
            else
            {
                retValue = m_bumpHeight;
            }
            m_indexInBump++;

            return retValue;

        }


        #region Private, inner

        private Random m_random1 ; 
        private Random m_random2 ; 
        private Random m_random3 ; 
        private UInt32 m_indexInBump;
        private UInt32 m_samplesToNextBump ;
        private float m_bumpHeight;
        private UInt32 m_bumpWidth;
        private bool m_bumpsHeightLinkedToWidth;
        private UInt32 m_bumpsDensity = 20;
        private UInt32 m_bumpsWidth = 45;
        #endregion
    }
}

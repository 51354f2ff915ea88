/*
 * Fits the Kelly-Lochbaum filter to a TubeShape. The section count is the round-trip length in
 * samples, 2 * length * sr / c, and each section takes the shape's radius at its midpoint. With
 * length 0.17, sr 44100 and c 343, that gives 43 sections.
 */
namespace zenroVik.Modules
{
    public class HalfSampleDelayTubeFilter : HalfSampleDelayKLFilter
    {
        protected TubeShape tubeShape;
        private double c;

        public HalfSampleDelayTubeFilter(float sr, TubeShape ts, double c) :
            base(sr, (int)(2.0f * ts.getLength() * sr / c))
        {
            this.c = c;
            this.tubeShape = ts;
            this.setKLRadii();
        }

        /// <summary>
        /// Call this after changing the shape; setEnd clamps the new section count to the capacity
        /// fixed at construction.
        /// </summary>
        public void changeTubeModel()
        {
            setKLRadii();
        }

        protected void setKLRadii()
        {
            double sectionLen = tubeShape.getLength();
            int nset = ((int)(2.0 * tubeShape.getLength() * srate / c));
            this.setEnd(nset);
            int N = this.state.nSectionsUsed;

            for (int i = 0; i < N; i++)
            {
                double start = sectionLen / N * i;
                double stop = start + sectionLen / N;
                double sampleDist = (start + stop) / 2.0;
                this.setCylinderRadius(i, tubeShape.getRadius(sampleDist));
            }
            computeReflectionCoeff();
        }
    }
}

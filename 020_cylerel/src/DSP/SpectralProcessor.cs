using System;
using System.Linq;

namespace cylerel.DSP
{
    /// <summary>
    /// State persists between Process calls, so use one instance per stream and keep the frame size
    /// and osamp fixed. fftFrameSize must not exceed MAX_FRAME_LENGTH, because the buffers are
    /// allocated only once.
    /// </summary>
    public class SpectralProcessor
    {
        private const uint MAX_FRAME_LENGTH = 8192;

        private float[] gInFIFO = null;
        private float[] gOutFIFO = null;
        private float[] gFFTworksp = null;
        private float[] gLastPhase = null;
        private float[] gSumPhase = null;
        private float[] gOutputAccum = null;
        private float[] gAnaFreq = null;
        private float[] gAnaMagn = null;
        private long gRover = 0;
        private bool gInit = false;

        private double smbAtan2(double x, double y)
        {
            double signx;
            if (x > 0)
                signx = 1;
            else
                signx = -1;

            if (x == 0)
                return 0;
            else if (y == 0)
                return signx * Math.PI / 2;

            return Math.Atan2(x, y);
        }

        public void Process(float pitchShift, long numSampsToProcess, long fftFrameSize, long osamp, float sampleRate, float[] indata, float[] outdata)
        {
            double magn, phase, tmp, window;
            long i, k, qpd, index, inFifoLatency, stepSize, fftFrameSize2;

            /* set up some handy variables */
            fftFrameSize2 = fftFrameSize / 2;
            // With fftFrameSize 2048 and osamp 4: step 512 and latency 1536. At 44100 Hz a bin
            // spans about 21.5 Hz, and expct is pi/2, the expected phase advance per bin index per
            // hop.
            stepSize = fftFrameSize / osamp;
            double freqPerBin = sampleRate / (double)fftFrameSize;
            double expct = 2.0 * Math.PI * (double)stepSize / (double)fftFrameSize;
            inFifoLatency = fftFrameSize - stepSize;
            // Zero only before the first call. Afterwards gRover stays in [inFifoLatency,
            // fftFrameSize).
            if (gRover == 0)
                gRover = inFifoLatency;

            /* initialize our arrays */
            if (!gInit)
            {
                gInFIFO = new float[MAX_FRAME_LENGTH];
                gOutFIFO = new float[MAX_FRAME_LENGTH];
                gFFTworksp = new float[2 * MAX_FRAME_LENGTH];
                gLastPhase = new float[MAX_FRAME_LENGTH / 2 + 1];
                gSumPhase = new float[MAX_FRAME_LENGTH / 2 + 1];
                gOutputAccum = new float[2 * MAX_FRAME_LENGTH];
                gAnaFreq = new float[MAX_FRAME_LENGTH];
                gAnaMagn = new float[MAX_FRAME_LENGTH];
                gInit = true;
            }

            /* main processing loop */
            for (i = 0; i < numSampsToProcess; i++)
            {

                /* As long as we have not yet collected enough data just read in */
                gInFIFO[gRover] = indata[i];
                // Output lags input by inFifoLatency samples, and the first block read out is
                // zeros. The index runs 0..stepSize-1.
                outdata[i] = gOutFIFO[gRover - inFifoLatency];
                gRover++;

                /* now we have enough data for processing */
                if (gRover >= fftFrameSize)
                {
                    // Resetting to the latency keeps the last inFifoLatency samples as the start
                    // of the next frame.
                    gRover = inFifoLatency;

                    /* The core of the pitch-shifting algorithm follows */
                    for (k = 0; k < fftFrameSize; k++)
                    {
                        // Hann window. The same window is applied again on synthesis.
                        window = -.5 * Math.Cos(2.0 * Math.PI * (double)k / (double)fftFrameSize) + .5;
                        gFFTworksp[2 * k] = (float)(gInFIFO[k] * window);
                        gFFTworksp[2 * k + 1] = 0f;
                    }
                    /* ***************** ANALYSIS ******************* */
                    /* do transform */
                    Fourier.FFT(gFFTworksp, fftFrameSize, TransformDirection.Forward);

                    /* this is the analysis step */
                    for (k = 0; k <= fftFrameSize2; k++)
                    {

                        /* de-interlace FFT buffer */
                        double real = gFFTworksp[2 * k];
                        double imag = gFFTworksp[2 * k + 1];

                        /* compute magnitude and phase */
                        magn = 2.0 * Math.Sqrt(real * real + imag * imag);
                        // Math.Atan2 takes (y, x), so imag comes first.
                        phase = Math.Atan2(imag, real);

                        /* compute phase difference */
                        tmp = phase - gLastPhase[k];
                        // Kept for the phase difference in the next frame.
                        gLastPhase[k] = (float)phase;

                        /* subtract expected phase difference */
                        tmp -= (double)k * expct;

                        /* map delta phase into +/- Pi interval */
                        qpd = (long)(tmp / Math.PI);
                        // Rounds qpd to even so the remainder lands within +/- pi. For 3.5pi, qpd
                        // goes 3 to 4, leaving -0.5pi.
                        if (qpd >= 0) qpd += qpd & 1;
                        else qpd -= qpd & 1;
                        tmp -= Math.PI * (double)qpd;

                        /* get deviation from bin frequency from the +/- Pi interval */
                        tmp = osamp * tmp / (2.0 * Math.PI);

                        /* compute the k-th partials' true frequency */
                        tmp = (double)k * freqPerBin + tmp * freqPerBin;

                        /* store magnitude and true frequency in analysis arrays */
                        gAnaMagn[k] = (float)magn;
                        // True frequency in Hz, not a bin index.
                        gAnaFreq[k] = (float)tmp;
                    }

                    /* ***************** PROCESSING ******************* */

                    float[] tAnaFreq = new float[MAX_FRAME_LENGTH];
                    float[] tAnaMagn = new float[MAX_FRAME_LENGTH];
                    for (k = 0; k <= fftFrameSize2; k++)
                    {
                        // Bin k moves to bin k*pitchShift, its true frequency scaled with it.
                        index = (long)(k * pitchShift);
                        if (index <= fftFrameSize2)
                        {
                            tAnaMagn[index] += gAnaMagn[k];
                            tAnaFreq[index] = gAnaFreq[k] * pitchShift;
                        }
                    }

                    /* ***************** SYNTHESIS ******************* */
                    /* this is the synthesis step */
                    for (k = 0; k <= fftFrameSize2; k++)
                    {
                        /* get magnitude and true frequency from synthesis arrays */
                        magn = tAnaMagn[k];
                        tmp = tAnaFreq[k];

                        /* subtract bin mid frequency */
                        tmp -= k * freqPerBin;

                        /* get bin deviation from freq deviation */
                        tmp /= freqPerBin;

                        /* take osamp into account */
                        tmp = 2.0 * Math.PI * tmp / osamp;

                        /* add the overlap phase advance back in */
                        tmp += k * expct;

                        /* accumulate delta phase to get bin phase */
                        gSumPhase[k] += (float)tmp;
                        // gSumPhase accumulates across frames, which keeps phase continuous
                        // between hops.
                        phase = gSumPhase[k];

                        /* get real and imag part and re-interleave */
                        gFFTworksp[2 * k] = (float)(magn * Math.Cos(phase));
                        gFFTworksp[2 * k + 1] = (float)(magn * Math.Sin(phase));
                    }

                    /* zero negative frequencies */
                    for (k = fftFrameSize + 2; k < 2 * fftFrameSize; k++) gFFTworksp[k] = 0;
                    /* do inverse transform */
                    Fourier.FFT(gFFTworksp, fftFrameSize, TransformDirection.Backwards);

                    /* do windowing and add to output accumulator */
                    for (k = 0; k < fftFrameSize; k++)
                    {
                        window = -.5 * Math.Cos(2.0 * Math.PI * (double)k / (double)fftFrameSize) + .5;
                        // Dividing by fftFrameSize2*osamp scales the inverse transform and the
                        // overlap-add. With 2048 and osamp 4 the divisor is 4096.
                        gOutputAccum[k] += (float)(2.0 * window * gFFTworksp[2 * k] / (fftFrameSize2 * osamp));
                    }
                    // Only the first stepSize samples are complete, because no later frame adds to
                    // them.
                    for (k = 0; k < stepSize; k++) gOutFIFO[k] = gOutputAccum[k];

                    /* shift accumulator */
                    for (uint nn = 0; nn < fftFrameSize; nn++)
                    {
                        // gOutputAccum is twice MAX_FRAME_LENGTH long, so nn + stepSize stays in
                        // bounds.
                        gOutputAccum[nn] = gOutputAccum[nn + stepSize];
                    }

                    /* move input FIFO */
                    for (k = 0; k < inFifoLatency; k++) gInFIFO[k] = gInFIFO[k + stepSize];
                }
            }
        }
    }
}

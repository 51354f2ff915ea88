using System;
using System.Linq;

namespace cylerel
{
    namespace DSP
    {
        /// <summary>
        /// This class contains methods used to process a signal.
        /// </summary>
        public class Processors
        {
            /// <summary>
            /// The channels mode is used to specify whether to link the channels or keep them separate during processing.
            /// </summary>
            public enum ChannelsMode
            {
                Linked, ///< All the signals will be processed in the same way.
                Unlinked ///< Each signal will be processed independently of the others.
            };

            /// <summary>
            /// The padding mode is used to tell the padding function whether to enforce a minimum duration or to add a fixed amount of padding.
            /// </summary>
            public enum PaddingMode
            {
                EnforceMinDuration, ///< Enforce a minimum duration for the resulting signal.
                AddFixedSilence ///< Add a given amount of silence on each end of the signal.
            };

            /// <summary>
            /// The cropping mode is used to tell the cropping function how to handle the given crop amounts.
            /// </summary>
            public enum CroppingMode
            {
                RemoveFixedAmounts,
                EnsureGivenDuration
            };

            /// <summary>
            /// State the levels curve to use in the fading function.
            /// </summary>
            public enum LevelCurve
            {
                Linear,
                Exponential,
                HalfSine
            };

            /// <summary>
            /// Crops a signal using the given amounts of samples from the start and from the end.
            /// </summary>
            /// \param signal The signal to be cropped.
            /// \param mode The mode to use for cropping the signal.
            /// \param cropLeft The amount of time to crop from the start of the signal (in seconds).
            /// \param cropRight The amount of time to crop from the end of the signal (in seconds).
            /// \param maxDuration Used when mode is EnsureGivenDuration
            /// \throw Exception If mode is \a RemoveFixedAmounts and the signal is shorter than the sum of cropLeft and cropRight.
            /// \throw Exception If mode is \a EnsureGivenDuration and the given duration of the output is longer than the duration
            /// of the signal.
            public static Signal Crop(Signal signal, CroppingMode mode, float cropLeft, float cropRight, float maxDuration)
            {
                if (signal == null)
                    throw new Exception("The signal is null.");

                // Data.Length and SampleRate are divided in whatever types Signal declares. If
                // both are integers, the duration is truncated to whole seconds before any of the
                // checks below.
                float signalDuration = signal.Data.Length / signal.SampleRate;
                if (mode == CroppingMode.EnsureGivenDuration  &&  maxDuration > signalDuration)
                    throw new Exception("The new duration must be shorter than the signal's original duration.");

                if (mode == CroppingMode.RemoveFixedAmounts  &&  signalDuration <= cropLeft + cropRight)
                    throw new Exception("The signal is shorter than the total duration to remove.");

                if (mode == CroppingMode.EnsureGivenDuration)
                {
                    // Both ends lose the same amount of time, so the result is centred in the
                    // original. For example, a 10 s signal with maxDuration 6 loses 2 s from each
                    // end.
                    cropLeft = (signalDuration - maxDuration) / 2;
                    cropRight = cropLeft;
                }

                // Seconds are turned into whole samples by truncation, so the output may be a
                // sample or two longer than the requested duration. For example, 0.5 s at 44100 Hz
                // is 22050 samples.
                int cropLeftSamples = (int) (cropLeft * signal.SampleRate);
                int cropRightSamples = (int) (cropRight * signal.SampleRate);
                // This relies on the earlier checks to keep the result positive. The
                // RemoveFixedAmounts check passes only when the crops are shorter in total than
                // the signal.
                int outDataLength = (int) (signal.Length - cropLeftSamples - cropRightSamples);
                float[] outData = new float[outDataLength];

                for (uint i = 0; i < outDataLength; i++)
                {
                    // cropLeftSamples shifts the copy window, and the last cropRightSamples of the
                    // input are never read.
                    outData[i] = signal.Data[cropLeftSamples + i];
                }

                return new Signal(outData, signal.SampleRate);
            }

            /// <summary>
            /// Crops an audio signal.
            /// </summary>
            /// \param data The signal to be cropped. Interleaved PCM.
            /// \param channels The number of channels (all processing will be done per channel).
            /// \param sampleRate The signal's sample rate.
            /// \param mode The mode to use for cropping the signal.
            /// \param cropLeft The amount of time to crop from the start of the signal (in seconds).
            /// \param cropRight The amount of time to crop from the end of the signal (in seconds).
            /// \param maxDuration Used when mode is EnsureGivenDuration
            /// \throw Exception If mode is \a RemoveFixedAmounts and the signal is shorter than the sum of cropLeft and cropRight.
            /// \throw Exception If mode is \a EnsureGivenDuration and the given duration of the output is longer than the duration
            /// of the signal.
            public static float[] Crop(float[] data, uint channels, float sampleRate, CroppingMode mode, float cropLeft, float cropRight, float maxDuration)
            {
                if (data == null)
                    throw new Exception("The signal is null.");

                // Trailing samples that do not make a complete frame are dropped by the integer
                // division. All later arithmetic works in frames rather than samples.
                uint numFrames = ( (uint) data.Length / channels);
                float signalDuration = (float) numFrames / sampleRate;

                if (mode == CroppingMode.EnsureGivenDuration  &&  maxDuration > signalDuration)
                    throw new Exception("The new duration must be shorter than the signal's original duration.");

                if (mode == CroppingMode.RemoveFixedAmounts)
                    if (signalDuration <= cropLeft + cropRight)
                        throw new Exception("The signal is shorter than the total duration to remove.");

                if (mode == CroppingMode.EnsureGivenDuration)
                {
                    // The duration is split evenly between the start and the end. This mirrors the
                    // Signal overload, except that here the duration was computed in float, so
                    // fractional seconds are kept.
                    cropLeft = (signalDuration - maxDuration) / 2;
                    cropRight = cropLeft;
                }

                int cropLeftSamples = (int)(cropLeft * sampleRate);
                int cropRightSamples = (int)(cropRight * sampleRate);
                // numFrames is a uint, and the crops are subtracted from it before the result is
                // cast to int. The earlier duration check is what keeps this difference from being
                // negative.
                int outDataLength = (int)(numFrames - cropLeftSamples - cropRightSamples);
                float[] outData = new float[outDataLength * channels];

                for (uint i = 0; i < outDataLength; i++)
                {
                    for (uint c = 0; c < channels; c++)
                    {
                        // The channel layout is preserved. Frame i of the output is frame
                        // cropLeftSamples + i of the input, and every channel of that frame is
                        // copied.
                        outData[i * channels + c] = data[(cropLeftSamples + i) * channels + c];
                    }
                }

                return outData;
            }

            /// <summary>
            /// Fades in and/or out using a given curve.
            /// </summary>
            /// \param signal The signal to fade.
            /// \param durationIn The duration (in seconds) of the fade-in curve. Use 0 for no fade-in.
            /// \param durationOut The duration (in seconds) of the fade-out curve. Use 0 for no fade-out.
            /// \param curveIn The curve to apply to the fade-in.
            /// \param curveOut The curve to apply to the fade-out.
            /// \throw Exception If the signal is \a null.
            /// \throw Exception If durationIn or durationOut is negative.
            /// \throw Exception If durationIn or durationOut is longer than the signal.
            public static Signal Fade(Signal signal, float durationIn, float durationOut, LevelCurve curveIn, LevelCurve curveOut)
            {
                if (signal == null)
                    throw new Exception("The signal is null.");
                if (durationIn < 0 || durationOut < 0)
                    throw new Exception("Durations must be greater or equal to 0.");

                float signalDuration = signal.Data.Length / signal.SampleRate;
                if (durationIn > signalDuration || durationOut > signalDuration)
                    throw new Exception("Fade-in/out durations must be shorter than the duration of the signal.");

                // The fade is applied to a copy made by the Signal copy constructor, so the
                // caller's signal is meant to stay untouched.
                Signal outputSignal = new Signal(signal);

                uint fadeInSamples = (uint) (durationIn * signal.SampleRate);
                uint fadeOutSamples = (uint) (durationOut * signal.SampleRate);

                int i = 0;
                float t;
                for (; (uint) i < fadeInSamples; i++)
                {
                    // t runs from 0 on the first faded sample to 1 on the last one, so the fade-in
                    // starts silent and ends at full level. When fadeInSamples is 1, the divisor
                    // is 0 and t becomes NaN.
                    t = (float) i / (fadeInSamples - 1);
                    switch (curveIn)
                    {
                        case LevelCurve.Linear:
                            {
                                outputSignal.Data[i] = outputSignal.Data[i] * t;
                                break;
                            }
                        case LevelCurve.Exponential:
                            {
                                // The curve exp(4t)/exp(4) rises from about 0.018 at t=0 to 1 at
                                // t=1. It does not start at exactly zero.
                                outputSignal.Data[i] = outputSignal.Data[i] * (float) (Math.Exp(4 * (float) t) / Math.Exp(4));
                                break;
                            }
                        case LevelCurve.HalfSine:
                            {
                                outputSignal.Data[i] = outputSignal.Data[i] * (float) Math.Sin((Math.PI / 2) * t);
                                break;
                            }
                        default: { break; }
                    }
                }
                // The fade-out walks backwards from the last sample. For that reason the same
                // rising t, from 0 to 1, is used: the final sample gets gain 0 and the gain climbs
                // inward.
                for (i = 0; (uint) i < fadeOutSamples; i++)
                {
                    t = (float) i / (fadeOutSamples - 1);
                    // signal.Length is used for indexing here, while the duration check above uses
                    // Data.Length. Both are assumed to count the same samples.
                    int index = (int) (signal.Length - 1 - i);
                    switch (curveOut)
                    {
                        case LevelCurve.Linear:
                            {
                                outputSignal.Data[index] = outputSignal.Data[index] * t;
                                break;
                            }
                        case LevelCurve.Exponential:
                            {
                                outputSignal.Data[index] = outputSignal.Data[index] * (float) (Math.Exp(4 * (float) t) / Math.Exp(4));
                                break;
                            }
                        case LevelCurve.HalfSine:
                            {
                                outputSignal.Data[index] = outputSignal.Data[index] * (float) Math.Sin((Math.PI / 2) * t);
                                break;
                            }
                        default: { break; }
                    }
                }

                return outputSignal;
            }

            /// <summary>
            /// Fades in and/or out using a given curve.
            /// </summary>
            /// \param data The signal to fade. Interleaved PCM.
            /// \param channels The number of channels.
            /// \param sampleRate The signal's sample rate.
            /// \param durationIn The duration (in seconds) of the fade-in curve. Use 0 for no fade-in.
            /// \param durationOut The duration (in seconds) of the fade-out curve. Use 0 for no fade-out.
            /// \param curveIn The curve to apply to the fade-in.
            /// \param curveOut The curve to apply to the fade-out.
            /// \throw Exception If the signal is \a null.
            /// \throw Exception If durationIn or durationOut is negative.
            /// \throw Exception If durationIn or durationOut is longer than the signal.
            public static float[] Fade(float[] data, uint channels, float sampleRate, float durationIn, float durationOut, LevelCurve curveIn, LevelCurve curveOut)
            {
                if (data == null)
                    throw new Exception("The signal is null.");
                if (durationIn < 0 || durationOut < 0)
                    throw new Exception("Durations must be greater or equal to 0.");

                uint numFrames = ((uint)data.Length / channels);
                float signalDuration = (float)numFrames / sampleRate;
                if (durationIn > signalDuration || durationOut > signalDuration)
                    throw new Exception("Fade-in/out durations must be shorter than the duration of the signal.");

                // Data is copied with Clone so that the in-place multiplications below leave the
                // caller's array unchanged.
                float[] outputData = (float[]) data.Clone();

                uint fadeInSamples = (uint) (durationIn * sampleRate);
                uint fadeOutSamples = (uint) (durationOut * sampleRate);

                int i = 0;
                int c;
                float t;
                for (; (uint) i < fadeInSamples; i++)
                {
                    // As in the Signal overload, t runs from 0 to 1 across the fade. Every channel
                    // of a frame gets the same gain, so the channels stay in balance.
                    t = (float) i / (fadeInSamples - 1);
                    switch (curveIn)
                    {
                        case LevelCurve.Linear:
                            {
                                for (c = 0; (uint) c < channels; c++)
                                    outputData[i * channels + c] *= t;
                                break;
                            }
                        case LevelCurve.Exponential:
                            {
                                for (c = 0; (uint) c < channels; c++)
                                    outputData[i * channels + c] *= (float) (Math.Exp(4 * (float) t) / Math.Exp(4));
                                break;
                            }
                        case LevelCurve.HalfSine:
                            {
                                for (c = 0; (uint) c < channels; c++)
                                    outputData[i * channels + c] *= (float) (Math.Sin((Math.PI / 2) * (float) t));
                                break;
                            }
                        default: { break; }
                    }
                }
                for (i = 0; (uint) i < fadeOutSamples; i++)
                {
                    t = (float) i / (fadeOutSamples - 1);
                    // index counts frames backwards from the last full frame. It is multiplied by
                    // channels to reach the interleaved samples, and any trailing partial frame is
                    // left as it is.
                    int index = (int) (numFrames - 1 - i);
                    switch (curveOut)
                    {
                        case LevelCurve.Linear:
                            {
                                for (c = 0; (uint) c < channels; c++)
                                    outputData[index * channels + c] *= t;
                                break;
                            }
                        case LevelCurve.Exponential:
                            {
                                for (c = 0; (uint) c < channels; c++)
                                    outputData[index * channels + c] *= (float) (Math.Exp(4 * (float) t) / Math.Exp(4));
                                break;
                            }
                        case LevelCurve.HalfSine:
                            {
                                for (c = 0; (uint) c < channels; c++)
                                    outputData[index * channels + c] *= (float) Math.Sin((Math.PI / 2) * t);
                                break;
                            }
                        default: { break; }
                    }
                }

                return outputData;
            }

            /// <summary>
            /// Normalizes a signal to a given level (RMS normalization).
            /// </summary>
            /// \param data The signal to normalize.
            /// \param channels The number of channels.
            /// \param mode How to handle the channels.
            /// \param level The linear RMS level to normalize the signal to.
            /// \throw Exception If the signal is \a null.
            public static float[] Normalize(float[] data, uint channels, ChannelsMode mode, float level)
            {
                if (data == null)
                    throw new Exception("The signal is null.");

                uint numFrames = ((uint)data.Length / channels);

                float[] rms = new float[channels];
                float rmsMaxValue = 0;
                for (uint c = 0; c < channels; c++)
                {
                    float currRmsSum = 0;
                    for (uint i = 0; i < numFrames; i++)
                    {
                        float sample = data[i * channels + c];
                        currRmsSum += sample * sample;
                    }
                    // This is the RMS of one channel over all full frames. With no full frames,
                    // numFrames is 0 and the result is NaN.
                    rms[c] = (float) Math.Sqrt(currRmsSum / numFrames);

                    if (rms[c] > rmsMaxValue)
                        rmsMaxValue = rms[c];
                }

                // The output holds only full frames. Samples past numFrames * channels are not
                // copied.
                float[] outputData = new float[numFrames * channels];

                if (mode == ChannelsMode.Linked)
                {
                    // Linked mode scales every channel by the same factor, chosen so that the
                    // loudest channel reaches level and the relative balance is kept. For example,
                    // channel RMS values of 0.2 and 0.1 with level 0.5 give a factor of 2.5, which
                    // is applied to both. A silent signal is left as it is.
                    float normalizer = (rmsMaxValue == 0) ? 1 : level / rmsMaxValue;

                    for (uint i = 0; i < numFrames * channels; i++)
                    {
                        outputData[i] = data[i] * normalizer;
                    }
                }
                else
                {
                    for (uint c = 0; c < channels; c++)
                    {
                        // Unlinked mode brings each channel to level on its own. A silent channel
                        // has an RMS of 0, so it is left as it is.
                        float normalizer = (rms[c] == 0) ? 1 : level / rms[c];

                        for (uint i = 0; i < numFrames; i++)
                        {
                            outputData[i * channels + c] = data[i * channels + c] * normalizer;
                        }
                    }
                }

                return outputData;
            }

            /// <summary>
            /// Removes the quite parts from a signals.
            /// </summary>
            /// \param signal The signal to process.
            /// \param threshold The maximum level to be considered as quite (in dB).
            /// \param minDuration The minimum duration of the quite parts to be removed. If a quite part is shorter than this, it
            /// will not be removed.
            /// \param analysisWindowDuration The duration of the window the algorithm uses to determine quite parts.
            /// \throw Exception if the input signal is NULL.
            public static Signal RemoveQuietParts(Signal signal, float threshold, float minDuration, float analysisWindowDuration)
            {
                if (signal == null)
                    throw new Exception ("The signal is null.");
                if (threshold > 0  || threshold < -96)
                    throw new Exception ("The threshold must be in the range 0 to -96 dB.");
                if (analysisWindowDuration < 0.001f)
                    throw new Exception ("The analysis window should be at least 1 ms long.");

                // The RMS window is centred on each sample and spans halfWindowSamples on each
                // side. Its width is rounded down to an even number of samples.
                int analysisWindowSamples = (int) (analysisWindowDuration * signal.SampleRate);
                int halfWindowSamples = analysisWindowSamples / 2;

                float[] rmsValues = new float[signal.Data.Length];
                double currSumOfSquares = 0;
                uint meanedSamples = 0;
                float sample = 0;
                uint minSamples = (uint) (minDuration * signal.SampleRate);
                int silenceIndex = 0;
                int newSignalLength = signal.Data.Length;

                for (int i = 0; i < rmsValues.Length; i++)
                {
                    // Calculate the RMS
                    int fromIndex = i - halfWindowSamples;
                    int toIndex = i + halfWindowSamples;
                    double currentRmsSum = 0;

                    // The first window is summed in full. Every later window is updated by one
                    // sample leaving on the left and one entering on the right, which keeps the
                    // cost linear. The loop reads up to toIndex, so it assumes the half window
                    // fits inside the signal.
                    if (i == 0)
                    {
                        // If it's the first sample ...
                        for (int index = 0; index <= toIndex; index++)
                        {
                            sample = signal.Data[index];
                            currentRmsSum += sample * sample;
                            meanedSamples++;
                        }
                    }
                    else
                    {
                        // The running sum and meanedSamples carry over from the previous sample.
                        // Near the edges, the window shrinks instead of reading outside the array.
                        currentRmsSum = currSumOfSquares;

                        if (fromIndex > 0)
                        {
                            sample = signal.Data[fromIndex - 1];
                            currentRmsSum -= sample * sample;
                            meanedSamples--;
                        }

                        if (toIndex < signal.Data.Length)
                        {
                            sample = signal.Data[toIndex];
                            currentRmsSum += sample * sample;
                            meanedSamples++;
                        }
                    }

                    // Dividing by meanedSamples rather than by the nominal window width keeps the
                    // edge windows a true mean of the samples they actually cover.
                    rmsValues[i] = (float)Math.Sqrt(Math.Max(currentRmsSum, 0) / meanedSamples);
                    currSumOfSquares = currentRmsSum;

                    // Check for quite regions
                    if (Converter.LinearToDB(rmsValues[i]) < threshold)
                    {
                        // Quiet samples are marked with 0 in rmsValues. After this point,
                        // rmsValues serves as a keep/drop mask rather than a list of levels: 0
                        // means drop and anything else means keep.
                        rmsValues[i] = 0;
                        // silenceIndex records where the current quiet run started. A new run
                        // starts only when the previous sample was loud.
                        if (i == 0  ||  rmsValues[i - 1] != 0)
                            silenceIndex = i;
                    }
                    else
                    {
                        // A loud sample directly after a quiet run closes that run. The run is
                        // then either restored or counted as removed.
                        if (i != 0  &&  rmsValues[i - 1] == 0)
                        {
                            // Runs shorter than minSamples are kept. They are marked with 1, which
                            // is non-zero, so the copy loop below includes them.
                            if ((uint) (i - silenceIndex) < minSamples)
                            {
                                for (int x = silenceIndex; x < i; x++)
                                    rmsValues[x] = 1;
                            }
                            else
                            {
                                // The output length shrinks by the number of samples in each run
                                // that is long enough to remove.
                                newSignalLength -= i - silenceIndex;
                            }
                        }
                    }
                }

                // The loop cannot close a quiet run that reaches the end of the signal, so that
                // run is handled here, up to and including the last sample.
                if (rmsValues[signal.Data.Length - 1] == 0)
                {
                    if ((uint) (signal.Data.Length - silenceIndex) < minSamples)
                    {
                        for (int x = silenceIndex; x < signal.Data.Length; x++)
                            rmsValues[x] = 1;
                    }
                    else
                    {
                        newSignalLength -= signal.Data.Length - silenceIndex;
                    }
                }

                // Every sample whose mask is non-zero is copied in order. The running count in
                // newSignalLength has to match the number of non-zero mask entries exactly.
                float[] output = new float[newSignalLength];
                int out_i = 0;

                for (int i = 0; i < rmsValues.Length; i++)
                {
                    if (rmsValues[i] != 0)
                    {
                        output[out_i++] = signal.Data[i];
                    }
                }

                return new Signal(output, signal.SampleRate);
            }

            /// <summary>
            /// Removes the quite parts from a given signals.
            /// </summary>
            /// param data The Signal to be processed. Interleaved PCM.
            /// param channels The number of channels (all processing will be done per channel).
            /// param sampleRate The signal's sample rate.
            /// param threshold The maximum level to be considered as quite (in dB).
            /// param minDuration The minimum duration of the quite parts to be removed. If a quite part is shorter than this, it
            /// will not be removed.
            /// param analysisWindowDuration The duration of the window the algorithm uses to determine quite parts.
            /// throw Exception if the input signal is NULL.
            public static float[] RemoveQuietParts(float[] data, uint channels, float sampleRate, float threshold, float minDuration, float analysisWindowDuration)
            {
                if (data == null)
                    throw new Exception("The signal is null.");
                if (threshold > 0 || threshold < -96)
                    throw new Exception("The threshold must be in the range 0 to -96 dB.");
                if (analysisWindowDuration < 0.001f)
                    throw new Exception("The analysis window should be at least 1 ms long.");

                int analysisWindowFrames = (int)(analysisWindowDuration * sampleRate);
                int halfWindowFrames = analysisWindowFrames / 2;
                // Silence is detected per frame. A single RMS value is computed over all channels,
                // so a frame is dropped or kept as a whole and the channels stay aligned.
                uint numFrames = (uint) (data.Length / channels);
                float[] rmsValues = new float[numFrames];

                double currSumOfSquares = 0;
                uint meanedSamples = 0;
                float sample = 0;
                uint minFrames = (uint)(minDuration * sampleRate);
                int silenceIndex = 0;
                int newFramesAmount = (int) numFrames;

                for (int i = 0; i < rmsValues.Length; i++)
                {
                    // Calculate the RMS
                    int fromIndex = i - halfWindowFrames;
                    int toIndex = i + halfWindowFrames;
                    double currentRmsSum = 0;

                    if (i == 0)
                    {
                        // If it's the first sample ...
                        for (int index = 0; index <= toIndex; index++)
                        {
                            for (int c = 0; c < channels; c++)
                            {
                                sample = data[index * channels + c];
                                currentRmsSum += sample * sample;
                                meanedSamples++;
                            }
                        }

                    }
                    else
                    {
                        currentRmsSum = currSumOfSquares;

                        if (fromIndex > 0)
                        {
                            for (int c = 0; c < channels; c++)
                            {
                                sample = data[(fromIndex - 1) * channels + c];
                                currentRmsSum -= sample * sample;
                                meanedSamples--;
                            }
                        }

                        if (toIndex < numFrames)
                        {
                            for (int c = 0; c < channels; c++)
                            {
                                sample = data[toIndex * channels + c];
                                currentRmsSum += sample * sample;
                                meanedSamples++;
                            }
                        }
                    }

                    // meanedSamples counts individual samples across all channels, so this is the
                    // RMS over every channel inside the window.
                    rmsValues[i] = (float)Math.Sqrt(Math.Max(currentRmsSum, 0) / meanedSamples);
                    currSumOfSquares = currentRmsSum;

                    if (Converter.LinearToDB(rmsValues[i]) < threshold)
                    {
                        rmsValues[i] = 0;
                        if (i == 0 || rmsValues[i - 1] != 0)
                            silenceIndex = i;
                    }
                    else
                    {
                        if (i != 0 && rmsValues[i - 1] == 0)
                        {
                            if ((uint)(i - silenceIndex) < minFrames)
                            {
                                for (int x = silenceIndex; x < i; x++)
                                    rmsValues[x] = 1;
                            }
                            else
                            {
                                // This counts removed frames, not samples. It is multiplied by
                                // channels only when the output is allocated.
                                newFramesAmount -= (int) (i - silenceIndex);
                            }
                        }
                    }
                }

                // A quiet run at the end of the signal is closed here, as in the Signal overload.
                // Frames are counted up to and including the last one.
                if (rmsValues[numFrames - 1] == 0)
                {
                    if ((uint)(numFrames - silenceIndex) < minFrames)
                    {
                        for (int x = silenceIndex; x < numFrames; x++)
                            rmsValues[x] = 1;
                    }
                    else
                    {
                        newFramesAmount -= (int)(numFrames - silenceIndex);
                    }
                }

                float[] output = new float[newFramesAmount * channels];
                int out_i = 0;

                for (int i = 0; i < rmsValues.Length; i++)
                {
                    if (rmsValues[i] != 0)
                    {
                        // Each kept frame is copied with all of its channels, in their interleaved
                        // order.
                        for (int c = 0; c < channels; c++)
                            output[out_i++] = data[i * channels + c];
                    }
                }

                return output;
            }

            /// <summary>
            /// Add silence (zeros) to the start and to the end of an audio signal.
            /// </summary>
            /// \param signal The signal to pad silence to.
            /// \param mode The mode determines how to handle the following paremeters. For EnforceMinDuration, the signal
            /// is padded so that the resulting signal is minDuration seconds long. For AddFixedSilence, minDuration
            /// is ignored, and the signal is padded with padLeft seconds of silence from the left and padRight seconds of
            /// silence from the right.
            /// \param minDuration The minimum required duration for the signal. If the signal is already this long, then no
            /// padding will be done.
            /// \param padLeft The amount of silence to prepend to the signal. Used with the AddFixedSilence mode only.
            /// \param padRight The amount of silence to append to the end of the signal. Used with the AddFixedSilence mode only.
            /// \throw Exception If the signal is \a null.
            /// \throw Exception If mode is EnforceMinDuration and the duration of the signal is longer than minDuration.
            public static Signal PadWithSilence(Signal signal, PaddingMode mode, float minDuration, float padLeft, float padRight)
            {
                if (signal == null)
                    throw new Exception ("The signal is null.");

                float signalDuration = signal.Data.Length / signal.SampleRate;

                if (mode == PaddingMode.EnforceMinDuration && minDuration < signalDuration)
                    throw new Exception ("The new duration must be longer than the signal's original duration.");

                if (padLeft < 0 || padRight < 0)
                    throw new Exception ("padLeft and padRight must be positive.");

                if (mode == PaddingMode.EnforceMinDuration)
                {
                    // The padding is split evenly between the two ends. For example, a 3 s signal
                    // with minDuration 5 gets 1 s of zeros on each side.
                    padLeft = (minDuration - signalDuration) / 2;
                    padRight = padLeft;
                }

                uint left = (uint) (padLeft * signal.SampleRate);
                uint right = (uint) (padRight * signal.SampleRate);

                uint outputDataSize = signal.Length + left + right;
                float[] outputData = new float[outputDataSize];

                // The new array starts filled with zeros. The input is copied in after left
                // samples, so the leading and trailing zeros become the silence.
                for (int i = 0; i < signal.Data.Length; i++)
                    outputData[i + left] = signal.Data[i];

                return new Signal(outputData, signal.SampleRate);
            }

            /// <summary>
            /// Add silence (zeros) to the start and to the end of an audio signal.
            /// </summary>
            /// \param signal The signal to pad silence to.
            /// \param channels The number of channels (all processing will be done per channel).
            /// \param mode The mode determines how to handle the following paremeters. For EnforceMinDuration, the signal
            /// is padded so that the resulting signal is minDuration seconds long. For AddFixedSilence, minDuration
            /// is ignored, and the signal is padded with padLeft seconds of silence from the left and padRight seconds of
            /// silence from the right.
            /// \param minDuration The minimum required duration for the signal. If the signal is already this long, then no
            /// padding will be done.
            /// \param padLeft The amount of silence to prepend to the signal. Used with the AddFixedSilence mode only.
            /// \param padRight The amount of silence to append to the end of the signal. Used with the AddFixedSilence mode only.
            /// \throw Exception If the signal is \a null.
            /// \throw Exception If mode is EnforceMinDuration and the duration of the signal is longer than minDuration.
            public static float[] PadWithSilence(float[] data, uint channels, float sampleRate, PaddingMode mode, float minDuration, float padLeft, float padRight)
            {
                if (data == null)
                    throw new Exception("The signal is null.");

                uint numFrames = ((uint)data.Length / channels);
                float signalDuration = (float) numFrames / sampleRate;

                if (mode == PaddingMode.EnforceMinDuration && minDuration < signalDuration)
                    throw new Exception("The new duration must be longer than the signal's original duration.");

                if (padLeft < 0 || padRight < 0)
                    throw new Exception("padLeft and padRight must be positive.");

                if (mode == PaddingMode.EnforceMinDuration)
                {
                    padLeft = (minDuration - signalDuration) / 2;
                    padRight = padLeft;
                }

                uint left = (uint)(padLeft * sampleRate);
                uint right = (uint)(padRight * sampleRate);

                // The output length in frames is the original plus both pads. Every channel in the
                // padding region stays zero.
                uint outputDataFrames = numFrames + left + right;
                float[] outputData = new float[outputDataFrames * channels];

                for (uint i = 0; i < numFrames; i++)
                    for (uint c = 0; c < channels; c++)
                        outputData[(i + left) * channels + c] = data[i * channels + c];

                return outputData;
            }
        }
    }
}

/*
 * Fits each curve model to noise-free data made from known parameters and checks that those
 * parameters come back within a small relative tolerance. Further tests check BestFit's choice of
 * model, other solvers, clamped variation and an XML round trip. The distribution tests estimate
 * Gauss, Poisson and Gamma parameters from generated samples and check densities at single points.
 * They also write parameters to XML and to a little-endian binary stream.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using cylerel.Files;
using cylerel.Modelling.Curve_Fitting;
using cylerel.Modelling.Probabililty_Distributions;
using Xunit;

namespace cylerel.Tests
{
    public class ModellingTests
    {
        /// <summary>
        /// X holds 0.5, 1.0, ... up to 10.0. All twenty points are positive, so models using log(x)
        /// or 2/x stay defined.
        /// </summary>
        static readonly double[] X = Enumerable.Range(1, 20).Select(i => i * 0.5).ToArray();

        static void AssertParameters(Regression model, params double[] expected)
        {
            // The tolerance is 1e-3 × (1 + |expected|): ±0.0013 for 0.3 and ±0.006 for 5. Only the
            // first expected.Length parameters are checked.
            for (int i = 0; i < expected.Length; i++)
                Assert.InRange(model.RegressionParameters[i].Value, expected[i] - 1e-3 * (1 + Math.Abs(expected[i])), expected[i] + 1e-3 * (1 + Math.Abs(expected[i])));
        }

        static Regression Fit(Regression model, double[] x, Func<double, double> f)
        {
            double[] y = x.Select(f).ToArray();
            // The model that Regress returns is checked rather than the argument; for BestFit it
            // is the chosen model.
            return model.Regress(ref x, ref y);
        }

        [Fact]
        public void EachCurveModelRecoversTheParametersOfItsOwnData()
        {
            AssertParameters(Fit(new LinearModel(), X, v => 2 + 3 * v), 2, 3);
            PolynomialModel polynomial = new PolynomialModel(2);
            Assert.Equal(CurveType.Polynomial, polynomial.CurveType);
            AssertParameters(Fit(polynomial, X, v => 1 - 2 * v + 0.5 * v * v), 1, -2, 0.5);
            AssertParameters(Fit(new ExponentialModel(), X, v => 2 * Math.Exp(0.3 * v)), 2, 0.3);
            // The same curve on x shifted by -0.5, so the first point lies at x = 0.
            AssertParameters(Fit(new ExponentialModel(), X.Select(v => v - 0.5).ToArray(), v => 2 * Math.Exp(0.3 * v)), 2, 0.3);
            AssertParameters(Fit(new VaporPressureModel(), X, v => Math.Exp(1 - 2 / v + 0.5 * Math.Log(v))), 1, -2, 0.5);
            AssertParameters(Fit(new WeibullModel(), X, v => 5 - 4 * Math.Exp(-0.2 * Math.Pow(v, 1.5))), 5, 4, 0.2, 1.5);
            // With x scaled to 50…1000, the phase 0.002x + 0.3 runs from 0.4 to 2.3 radians, less
            // than half a period.
            AssertParameters(Fit(new SinusoidalModel(), X.Select(v => v * 100).ToArray(), v => 3 + 2 * Math.Cos(0.002 * v + 0.3)), 3, 2, 0.002, 0.3);
        }

        [Fact]
        public void BestFitPicksTheGeneratingModel()
        {
            // Each check passes only if BestFit returns an instance of the model type that
            // generated the data.
            Assert.IsType<ExponentialModel>(Fit(new BestFit(), X, v => 2 * Math.Exp(0.3 * v)));
            Assert.IsType<VaporPressureModel>(Fit(new BestFit(), X, v => Math.Exp(1 - 2 / v + 0.5 * Math.Log(v))));
            Assert.IsType<WeibullModel>(Fit(new BestFit(), X, v => 5 - 4 * Math.Exp(-0.2 * Math.Pow(v, 1.5))));
        }

        [Fact]
        public void SolversVariationAndXmlKeepTheFit()
        {
            double[] x = X, y = X.Select(v => 2 * Math.Exp(0.3 * v)).ToArray();
            ExponentialModel svd = new ExponentialModel();
            // The extra arguments select SingularValueDecomposition in place of the default solve.
            svd.Regress(ref x, ref y, 1e-8, 500, Decomposition.SingularValueDecomposition);
            AssertParameters(svd, 2, 0.3);

            ExponentialModel gaussNewton = new ExponentialModel();
            // The model's data is set up by hand from the merged x and y arrays and their length.
            // Starting guesses near the answer follow.
            gaussNewton.Data = Helper.MergeArrays(ref x, ref y);
            gaussNewton.DataLength = x.Length;
            gaussNewton.RegressionParameters[0] = new Parameter(1.8);
            gaussNewton.RegressionParameters[1] = new Parameter(0.31);
            // GNInvoker works on the model in place, so the fitted parameters are read back from
            // the same object.
            new NonLinearRegression(1e-8, 20, Decomposition.LUDecomposition).GNInvoker(gaussNewton);
            AssertParameters(gaussNewton, 2, 0.3);

            // A variation of 1000% is clamped to 100%: no coefficient flips or more than doubles.
            double[] fitted = new double[x.Length];
            for (int i = 0; i < 10; i++)
            {
                // A fresh fit on each pass keeps the variations from building up over the ten
                // repetitions.
                Regression linear = Fit(new LinearModel(), X, v => 2 + 3 * v);
                linear.ApplyVariation(fitted, 1000);
                Assert.InRange(linear.RegressionParameters[0].Value, 0, 4);
                Assert.InRange(linear.RegressionParameters[1].Value, 0, 6);
                // The fitted array holds the varied line at the X points. Index 3 is x = 2.0,
                // checked to 9 places against intercept + slope × 2.
                Assert.Equal(linear.RegressionParameters[0].Value + linear.RegressionParameters[1].Value * x[3], fitted[3], 9);
            }

            XmlSerializer serializer = new XmlSerializer(typeof(LinearModel));
            StringWriter text = new StringWriter();
            serializer.Serialize(text, Fit(new LinearModel(), X, v => 2 + 3 * v));
            LinearModel read = (LinearModel)serializer.Deserialize(new StringReader(text.ToString()));
            float value = 0;
            read.FittedValue(4, ref value);
            // The deserialized line keeps its parameters: 2 + 3 × 4 = 14.
            Assert.Equal(14f, value, 4);
        }

        [Fact]
        public void DistributionFinderPicksGaussOrPoissonAndTheySample()
        {
            // One finder is reused for every estimate and histogram below.
            DistributionFinder finder = new DistributionFinder();
            IDistribution distribution;
            DistributionParameters parameters;

            // A Gauss sample whose variance equals its mean, such as (100, 10), fits Poisson(mean) as well.
            float[] gauss = new Gauss().GenerateRandom(1000, new GaussParameters(0, 1));
            finder.Estimate(ref gauss, out distribution, out parameters);
            Assert.IsType<Gauss>(distribution);
            Assert.InRange(((GaussParameters)parameters).Mu, -0.15f, 0.15f);
            Assert.InRange(((GaussParameters)parameters).Sigma, 0.9f, 1.1f);

            // Counts with lambda 4 must be told apart from a Gauss fit.
            float[] counts = new Poisson().GenerateRandom(1000, new PoissonParameters(4));
            finder.Estimate(ref counts, out distribution, out parameters);
            Assert.IsType<Poisson>(distribution);
            Assert.InRange(((PoissonParameters)parameters).Lambda, 3.8f, 4.2f);

            // Counts around 40 need the mass past x = 34, where a float Gamma(x + 1) overflows.
            Assert.Equal(0.0629f, new Poisson().GenerateNext(40, new PoissonParameters(40)), 4);
            counts = new Poisson().GenerateRandom(1000, new PoissonParameters(40));
            finder.Estimate(ref counts, out distribution, out parameters);
            Assert.IsType<Poisson>(distribution);
            Assert.InRange(((PoissonParameters)parameters).Lambda, 39f, 41f);

            // The smallest non-zero value, here the first, is the histogram's unit.
            float[] data = { 0.5f, 1f, 1f, 1.5f };
            // Dividing by the unit 0.5 gives bins 1, 2, 2 and 3. With four bins the counts are 0,
            // 1, 2, 1.
            Assert.Equal(new float[] { 0, 1, 2, 1 }, finder.HistogramData(ref data, 4));

            StringWriter xml = new StringWriter();
            using (XmlWriter w = XmlWriter.Create(xml))
            {
                w.WriteStartElement("p");
                new PoissonParameters(2.5f).WriteXml(w);
                w.WriteEndElement();
            }
            XmlReader r = XmlReader.Create(new StringReader(xml.ToString()));
            // MoveToContent puts the reader on the p element, so ReadXml starts where WriteXml
            // wrote.
            r.MoveToContent();
            PoissonParameters back = new PoissonParameters();
            back.ReadXml(r);
            Assert.Equal(2.5f, back.Lambda);

            MemoryStream stream = new MemoryStream();
            EndianBinaryWriter writer = new EndianBinaryWriter(new LittleEndianBitConverter(), stream);
            writer.Write((byte)7);
            DistributionParameters gaussParameters = new GaussParameters(1f, 2f);
            gaussParameters.Write(ref writer);
            // The leading 7 stays first, and the two parameters follow as 4-byte floats, making 12
            // bytes in all.
            Assert.Equal(new byte[] { 7, 0, 0, 128, 63, 0, 0, 0, 64, 0, 0, 0 }, stream.ToArray());
        }

        [Fact]
        public void GammaSamplesAndDensityUseAFractionalShape()
        {
            // Variance 6 above the squared mean 2.25 gives shape 0.375, rate 0.25.
            float[] data = { 0, 0, 0, 0, 1, 1, 3, 7 };
            DistributionParameters parameters;
            new Gamma().Estimate(ref data, out parameters);
            // A shape of 0.375 with a rate of 0.25 has a mean of shape/rate = 1.5.
            Assert.InRange(new Gamma().GenerateRandom(20000, parameters).Average(), 1.42, 1.58);
            // Here the mean is 2.5/1 = 2.5.
            Assert.InRange(new Gamma().GenerateRandom(20000, new GammaParameters(2.5f, 1f)).Average(), 2.45, 2.55);

            // These are densities with a rate parameter. For shape 0.5 and rate 1 at 1: e⁻¹/Γ(0.5)
            // ≈ 0.2076. For shape 3 and rate 2: 2³·e⁻²/Γ(3) ≈ 0.5413.
            Assert.Equal(0.2076f, new Gamma().GenerateNext(1, new GammaParameters(0.5f, 1f)), 4);
            Assert.Equal(0.5759f, new Gamma().GenerateNext(1, new GammaParameters(2.5f, 2f)), 4);
            Assert.Equal(0.5413f, new Gamma().GenerateNext(1, new GammaParameters(3f, 2f)), 4);
        }
    }
}

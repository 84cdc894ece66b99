using System;
using System.Collections.Generic;

namespace Cyrinor.ECG.Tests
{
    /// <summary>
    /// A synthetic 12-lead ECG: every beat is a sum of Gaussian P, R, S and T waves, each a 3-D heart
    /// vector (x left, y inferior, z anterior) projected on the lead axes. Samples in 2.5 uV units.
    /// </summary>
    static class SyntheticEcg
    {
        public const int Rate = 500;
        public const int Samples = 5000;
        public const double LsbMv = 0.0025;

        // index in the returned array
        public const int I = 0, II = 1, III = 2, AVR = 3, AVL = 4, AVF = 5, V1 = 6, V6 = 11;

        static readonly (double t, double sigma, double x, double y, double z)[] Waves =
        {
            (-0.160, 0.022, 0.08, 0.12, 0.03),  // P
            (0.000, 0.011, 0.80, 0.90, -0.50),  // R
            (0.030, 0.010, -0.20, -0.10, -0.30), // S
            (0.280, 0.045, 0.20, 0.20, 0.10),   // T
        };

        // chest lead directions in the horizontal plane, degrees from left towards anterior
        static readonly double[] ChestAngles = { 110, 90, 75, 60, 30, 0 };

        public static double[] Regular(double rrSeconds)
        {
            var beats = new List<double>();
            for (double t = 0.3; t < Samples / (double)Rate; t += rrSeconds)
                beats.Add(t);
            return beats.ToArray();
        }

        /// <summary>I, II, III, aVR, aVL, aVF, V1..V6.</summary>
        public static short[][] Leads(double[] beats)
        {
            var leads = new short[12][];
            for (int l = 0; l < 12; l++)
                leads[l] = new short[Samples];
            for (int n = 0; n < Samples; n++)
            {
                double t = n / (double)Rate, x = 0, y = 0, z = 0;
                foreach (double b in beats)
                    foreach (var w in Waves)
                    {
                        double g = Math.Exp(-0.5 * Math.Pow((t - b - w.t) / w.sigma, 2));
                        x += w.x * g; y += w.y * g; z += w.z * g;
                    }
                double lI = x, lII = x * 0.5 + y * Math.Sqrt(3) / 2;
                double[] mv = new double[12];
                mv[I] = lI; mv[II] = lII; mv[III] = lII - lI;
                mv[AVR] = -(lI + lII) / 2; mv[AVL] = lI - lII / 2; mv[AVF] = lII - lI / 2;
                for (int k = 0; k < 6; k++)
                {
                    double a = ChestAngles[k] * Math.PI / 180;
                    mv[V1 + k] = x * Math.Cos(a) + z * Math.Sin(a);
                }
                for (int l = 0; l < 12; l++)
                    leads[l][n] = (short)Math.Round(mv[l] / LsbMv);
            }
            return leads;
        }

        public static readonly SCPDefs.LEAD[] Ids =
        {
            SCPDefs.LEAD.I, SCPDefs.LEAD.II, SCPDefs.LEAD.III, SCPDefs.LEAD.AVR, SCPDefs.LEAD.AVL, SCPDefs.LEAD.AVF,
            SCPDefs.LEAD.V1, SCPDefs.LEAD.V2, SCPDefs.LEAD.V3, SCPDefs.LEAD.V4, SCPDefs.LEAD.V5, SCPDefs.LEAD.V6,
        };

        /// <summary>The analysis input as Cyrinor SCPHelper fills it: I, II and V1..V6, the rest derived.</summary>
        public static RestingAnalysis.RASamplesInput AnalysisInput(short[][] leads, int nleads = 12)
        {
            var input = new RestingAnalysis.RASamplesInput(nleads, Samples);
            input.Leads[0].Samples = leads[I];
            input.Leads[1].Samples = leads[II];
            for (int k = 0; k < 6; k++)
                input.Leads[6 + k].Samples = leads[V1 + k];
            return input;
        }
    }
}

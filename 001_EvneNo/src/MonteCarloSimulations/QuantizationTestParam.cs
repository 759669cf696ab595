/*
 * Plain value structs carry the settings for quantization Monte Carlo tests: sample sizes, wavelet
 * and frequency filter options, spectral method choice, and the mean and variance of the error.
 */
using System.Windows.Forms;
using EvneNo.Filtration;

namespace EvneNo.MonteCarloSimulations {
    /* WAVELET FILTRATION PARAMETERS */
    internal struct WaveletFilterParam {
        public float lowerScale;
        public float upperScale;

        /// <summary>
        /// Enum choices such as this one, type and extMethod are stored as ints, so the code that
        /// reads them must cast them back to their enums.
        /// </summary>
        public int wavelet;     // WaveletParam.Wavelets
        public int resolution;

        public int extMethod;   // DataPaddingMethod
    }

    internal struct QuantizationTestParam {
        public int SampleLength;
        public int NSamples;

        public double quantL;
        public bool useNoise;
        public bool useWaveletFilter;
    }
    
    /* FREQUENCY FILTRATION PARAMS */
    internal struct FFParam {
        public int order;
        public int type;             // FrequencyFilterTypes
        public double lowFrequency;
        public double highFrequency;
    }

    /* SPECTRAL ANALYSIS PARAMS */
    internal struct PSDParam {
        public WelchParam wp;
        public PeriodogramParam pp;
        public bool useWelch;
    }

    /* RESULTS */
    internal struct QtTestResult {
        public double avrError;
        public double errorVar;
    }
}

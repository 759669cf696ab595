using System.Xml.Serialization;
using MathNet.Numerics.IntegralTransforms;
using System.Windows.Forms;
using MathNet.Numerics.LinearAlgebra.Double;
using EvneNo.Filtration;

namespace EvneNo {
    public enum InterpolationType {
        intLinear,
        intSpline,
        intFFT
    }

    namespace Filtration {
        /// <summary>
        /// Identifies the type of the performed filtration
        /// </summary>
        public enum FilterTypes {
            TrendRemoval, // trend removal
            TrendExtraction, // trend extraction
            SpikeRemoval, // spikes removal
            StepRemoval, // steps removal
            SimpleFF, // frequency filter
            Wavelet, // wavelet filtering
            Quantization // quantization and noising
        }

        /// <summary>
        /// FFParam.type stores these as int, so reordering the members changes what stored values
        /// mean.
        /// </summary>
        public enum FrequencyFilterTypes {
            ffLP,
            ffHP,
            ffBP,
            ffBR
        }

        public delegate void FilterAppliedEventHandler(object sender, FilterAppliedArgs args);

        public class FilterAppliedArgs : System.EventArgs {
            public FilterTypes Type;
            public Channel Source, Result;
        }
    }
}

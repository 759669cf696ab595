using System;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using MathNet.Numerics.IntegralTransforms;
using System.Windows.Forms;
using EvneNo.Controls;
using MathNet.Numerics.Distributions;
using EvneNo.MonteCarloSimulations;
using EvneNo.Filtration;

namespace EvneNo {
    /// <summary>
    /// Specifies the kind of content.
    /// </summary>
    public enum ContentType {
        Source,
        Spectrum,
        Correlation,
        CrossSpectrum,
        SpeedDirection,
        Wavelet,
        Filtration,
        Spectrogram,
        XWT,
        Statistics,
        WaveStatistics,
        SpectrogramDerived,
        WaveletDerived
    }

    /// <summary>
    /// Specifies the units for displaying direction values
    /// </summary>
    public enum DirectionUnits {
        Degrees,
        Radians
    }

    /// <summary>
    /// Specifies, how wind direction should be interpreted
    /// </summary>
    public enum DirectionInterpretation {
        ///<summary>
        ///The same reference direction as meteorological convention (from)
       /// </summary>
        Wind,

        ///<summary>
        ///Opposite to reference direction as meteorological convention (to)
       /// </summary>
        Current
    }

    public enum ScalingTypes {
        FragmentScale,
        ChannelScale,
        CustomScale,
        GlobalFragmentScale,
        GlobalChannelScale
    }
}

namespace EvneNo {
    /// <summary>
    /// Sequential layout keeps the four bytes in declared order (blue, green, red, reserved) with
    /// no padding, 4 bytes in all, so the struct can be passed to native code as is.
    /// </summary>
    [System.Runtime.InteropServices.StructLayoutAttribute(System.Runtime.InteropServices.LayoutKind.Sequential)]
    public struct RGBQUAD {
        public byte rgbBlue;
        public byte rgbGreen;
        public byte rgbRed;
        public byte rgbReserved;
    };

    /// <summary>
    /// Параметры метода Уэлча для спектрального анализа стационарных явлений
    /// </summary>
    public struct WelchParam {
        // степень полинома, используемого для детрендирования
        public int polyfitDegree;

        // параметры окна
        public WindowingParam winParam;

        // размер ДПФ
        public int fftSize;

        // размер перекрытия в отсчетах
        public int overlap;
    }

    /// <summary>
    /// Структура данных для передачи команд от одного окна другому
    /// </summary>
    public struct CommandArguments {
        public int ChannelId;
        public ContentType Type;
        public int CorrChannelId; // for Cross-spectrum only
    }

    /// <summary>
    /// CommandArguments is a struct, so each handler gets a copy, and changes a handler makes never
    /// reach the sender.
    /// </summary>
    public delegate void CommandEventHandler(object sender, CommandArguments args);

    public delegate void ChannelsAddedEventHandler(string[] newNames, int[] newIds, bool updateExisting);
}

namespace EvneNo {
    public struct ReconstructionParam {
        public bool ReconstructionEnabled;
        public float S1, S2; // SD-threshold for spike, height parameter for steps
    }
}

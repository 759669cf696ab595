/*
 * Extension methods that sort ContentType values into groups: frequency-domain (Spectrum,
 * CrossSpectrum), time-selecting (Source, SpeedDirection), colour plots (Wavelet, Spectrogram,
 * XWT) and double-channel (Correlation, CrossSpectrum, SpeedDirection, XWT). The groups overlap,
 * so one value can pass several tests.
 */
namespace EvneNo
{
    public static class ContentTypeClassification
    {
        public static bool IsFrequencyDomain(this ContentType type)
        {
            return type == ContentType.Spectrum || type == ContentType.CrossSpectrum;
        }
        public static bool IsTimeSelecting(this ContentType type)
        {
            return type == ContentType.Source || type == ContentType.SpeedDirection;
        }
        public static bool IsColorplot(this ContentType type)
        {
            return (type == ContentType.Wavelet || type == ContentType.Spectrogram || type == ContentType.XWT);
        }
        public static bool IsDoubleChannel(this ContentType type)
        {
            return type == ContentType.Correlation || type == ContentType.CrossSpectrum || type == ContentType.SpeedDirection
                || type == ContentType.XWT;
        }
    }
}

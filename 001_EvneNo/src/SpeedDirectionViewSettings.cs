using System;

namespace EvneNo
{
    /// <summary>
    /// Направление представлено в виде значения между 0 и 360.
    /// Фиксировано, какую роль играет 0 (на севере или на востоке), 
    /// и какому направлению соответствуют большие к нему значения, 
    /// по часовой стрелке или против.
    /// </summary>
    public static class DirectionInfo
    {
        /// <summary>
        /// Values are degrees. For Wind, north is 180 and east is 270. Otherwise north
        /// is 0 and east is 90.
        /// </summary>
        public static double DueNorth(this DirectionInterpretation interpretation)
        {
            return interpretation == DirectionInterpretation.Wind ? 180 : 0;
        }
        public static double DueEast(this DirectionInterpretation interpretation)
        {
            return interpretation == DirectionInterpretation.Wind ? 270 : 90;
        }
        /// <summary>
        /// Northerly sits 180 away from DueNorth in both modes, so it is the opposite compass
        /// point.
        /// </summary>
        public static double Northerly(this DirectionInterpretation interpretation)
        {
            return interpretation == DirectionInterpretation.Wind ? 0 : 180;
        }
        public static double Easterly(this DirectionInterpretation interpretation)
        {
            return interpretation == DirectionInterpretation.Wind ? 90 : 270;
        }
    }

    public class SpeedDirectionSettings : ViewSettings
    {
        public DirectionUnits dirUnits;
        public DirectionInterpretation interpretation;
        
        public override void LoadSettings()
        {
            int rawDirUnits = Properties.Settings.Default.SpDirUnits;
            // The stored value is clamped to 0..1, so an out-of-range saved setting maps to the
            // first or last DirectionUnits member. The interpretation value below gets no such
            // clamp.
            dirUnits = (DirectionUnits)Math.Max(0, Math.Min(1, rawDirUnits));
            interpretation = (DirectionInterpretation)Properties.Settings.Default.SpDirInterpretation;
        }

        public override void SaveSettings()
        {
            Properties.Settings s = Properties.Settings.Default;
            s.SpDirInterpretation = (int)interpretation;
            s.SpDirUnits = (int)dirUnits;
            s.Save();
            // The settings specific to this view are written and saved before the base class saves
            // its own.
            base.SaveSettings();
        }

        public override object Clone()
        {
            // A shallow copy is enough because every field here is a value type.
            return MemberwiseClone();
        }
    }
}

/*
 * Computes, for the point and diameter of a PointSelector, either a time trace of the signal (mean
 * and/or RMSD) or its spectrum, through a native object whose handle lives in m_ptr. The
 * constructor creates that object with radius SelectedDiameter / 2, and BufferLength or a diameter
 * change recreates it; after each recreation the smoothing and log-magnitude settings are applied
 * again. Each Calculate call fills the result buffers, updates the scaleogram if there is one,
 * appends a row to the recording file while recording is on, and then raises Calculated.
 * StartRecording and StopRecording bracket that recording, SaveAnything writes a one-off snapshot
 * file, and Dispose or the finalizer releases the native handle.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace QAVIS
{
    public class Spectrum0d : Generic1d, IDisposable, IModel
    {
        /// <summary>
        /// Passed by value to CSpectrum0dCalculate as an int, so the member order matters: Average
        /// is 0 and RMSD is 1.
        /// </summary>
        private enum SignalType { Average, RMSD };

        private PointSelector m_selector;    // Текущий источник сигнала
        /// <summary>
        /// Cached copy of the selector's diameter; Calculate compares it with the live value to
        /// notice a resize and rebuild the native object.
        /// </summary>
        private int m_selectedDiameter;  // Диаметр источника сигнала
        /// <summary>
        /// Forwarded as the advance flag to both native calls; only SetUpdateMode changes it.
        /// </summary>
        private bool m_onTimer;          // Вычисление спектров по таймеру

        // Запись в файл

        private int m_systime;
        /// <summary>
        /// Number of Calculate calls since construction or the last ClearBuffer; m_interval divides
        /// elapsed ticks by it, e.g. 2000 ms over 40 calls gives 50 ms.
        /// </summary>
        private int m_count;
        /// <summary>
        /// The mean milliseconds per sample since the last ClearBuffer, used in the saved-file rate
        /// (1000 / interval) and in the scale-to-seconds conversion.
        /// </summary>
        private double m_interval;
        /// <summary>
        /// Non-null exactly while a recording is open; Calculate writes a row only then.
        /// </summary>
        private PoiTextFile m_rec;           // Поток для текстового файла записи

        // SD and RMSD

        private float[] m_rmsdBuffer;
        /// <summary>
        /// These two flags decide which buffers the native calls fill and which channels Result
        /// returns.
        /// </summary>
        private bool m_showAverage;
        private bool m_showRmsd;
        /// <summary>
        /// Environment.TickCount at the latest Calculate; it becomes the time column of recorded
        /// rows.
        /// </summary>
        int m_lastSamplingTime;
        /// <summary>
        /// Ticks between the last two Calculate calls; it is only written to the trace output.
        /// </summary>
        int m_lastSamplingInterval;

        public event EventHandler Calculated;

        /// <summary>
        /// The radius argument is the diameter halved with integer division, so a diameter of 7
        /// gives 3.
        /// </summary>
        [DllImport("QAVISwin32.dll")]
        static extern IntPtr CreateCSpectrum0d(int radius, int bufferLength);

        [DllImport("QAVISwin32.dll")]
        static extern void DisposeCSpectrum0d(IntPtr ptr);

        /// <summary>
        /// maxMin must hold two elements; Calculate reads the maximum from index 0 and the minimum
        /// from index 1.
        /// </summary>
        [DllImport("QAVISwin32.dll")]
        static extern void CSpectrum0dCalculate(IntPtr ptr, int x, int y, [In, Out] float[] output,
            [In, Out] float[] maxMin, bool advance, int leftI, int rightI, int splineN, [In, Out] float[] stats, [In, Out] int[] stArray, SignalType type);

        /// <summary>
        /// Calculate passes null for output or rmsd when that channel is hidden, so only the shown
        /// channels are filled.
        /// </summary>
        [DllImport("QAVISwin32.dll")]
        static extern void CSpectrum0dGetSource(IntPtr ptr, int x, int y, [In, Out] float[] output, bool advance,
            [In, Out] float[] stats, [In, Out] int[] stArray, [In, Out] float[] rmsd);

        [DllImport("QAVISwin32.dll")]
        static extern void CSpectrum0dClearBuffer(IntPtr ptr);

        public
        Spectrum0d(PointSelector selector): base (200)
        {
            // RMSD starts off, so m_rmsdBuffer stays null until ShowRmsd is set true or the buffer
            // is resized with RMSD shown.
            m_showAverage = true;

            Cursor current = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;

            // m_length is read here after the base constructor has run, so the native buffer
            // follows whatever length the base set.
            m_ptr = CreateCSpectrum0d(selector.SelectedDiameter / 2, m_length);

            Cursor.Current = current;

            // A new instance starts in time-trace mode, so Calculate takes the GetSource branch
            // and Result returns the trace channels.
            m_getSource = true;

            m_selector = selector;          // Выбрать текущий селектор
            m_selectedDiameter = selector.SelectedDiameter;
            SetSourceSmoothing();
            SetSpectrumSmoothing();

            m_systime = Environment.TickCount;

            // 256-bin histogram that both native calls receive as stArray.
            m_hist = new int[256];
        }

        public int
        LastSamplingTime { get { return m_lastSamplingTime; } }

        /// <summary>
        /// Устанавливает новую длину буфера данных для временной развёртки 
        /// </summary>
        public int
        BufferLength
        {
            get
            {
                return m_length;
            }
            set
            {
                // The native object is recreated after resizing so its buffer matches m_length;
                // the previous one is released first.
                SetNewLength(value);

                // The RMSD buffer is reallocated to the new length only when RMSD is shown; its
                // old values are dropped.
                if (m_showRmsd)
                {
                    m_rmsdBuffer = new float[m_length];
                }

                Cursor current = Cursor.Current;
                Cursor.Current = Cursors.WaitCursor;

                DisposeCSpectrum0d(m_ptr);
                m_ptr = CreateCSpectrum0d(m_selector.SelectedDiameter / 2, value);

                Cursor.Current = current;

                // The smoothing and the log-magnitude mode belong to the native object, so they
                // have to be applied again to each newly created one.
                SetSourceSmoothing();
                SetSpectrumSmoothing();
                if (m_decibels)
                    CGeneric1dFunction(m_ptr, SpectrumMode.LogMagnitude);
            }
        }

        public bool
        ShowAverage
        {
            get
            {
                return m_showAverage;
            }
            set
            {
                m_showAverage = value;
            }
        }

        public bool
        ShowRmsd
        {
            get
            {
                return m_showRmsd;
            }
            set
            {
                // Each set to true allocates a fresh zeroed buffer of m_length, discarding earlier
                // RMSD values.
                m_showRmsd = value;

                if (m_showRmsd)
                {
                    m_rmsdBuffer = new float[m_length];
                }
            }
        }

        /// <summary>
        /// Can be null if RMSD was never switched on.
        /// </summary>
        public float[]
        Rmsd
        {
            get
            {
                return m_rmsdBuffer;
            }
        }

        public override float[][]
        Result
        {
            get
            {
                // In spectrum mode the channels come from the base class.
                if (!m_getSource)
                {
                    return base.Result;
                }

                // With both flags the mean comes first and the RMSD second; with the average off
                // the RMSD buffer is returned alone, whatever ShowRmsd says.
                if (m_showAverage)
                {
                    if (m_showRmsd)
                    {
                        return new float[][] { m_resultS, m_rmsdBuffer };
                    }
                    else
                    {
                        return new float[][] { m_resultS };
                    }
                }
                else
                {
                    return new float[][] { m_rmsdBuffer };
                }
            }
        }

        /// <summary>
        /// Вычисляет спектр временной развёртки в источнике сигнала
        /// </summary>
        public void
        Calculate()
        {
            m_count++;
            // The value is a running mean, not the last gap: 3 calls 150 ms after ClearBuffer give
            // 50 ms even if the gaps were 40, 50 and 60.
            m_interval = (double)(Environment.TickCount - m_systime) / m_count;

            // Update disk selector's size

            if (m_selectedDiameter != m_selector.SelectedDiameter)
            {
                // The old native object is released before the new one is created, so no handle is
                // leaked when the diameter changes.
                DisposeCSpectrum0d(m_ptr);

                m_ptr = CreateCSpectrum0d(m_selector.SelectedDiameter / 2, m_length);

                SetSourceSmoothing();
                SetSpectrumSmoothing();
                if (m_decibels)
                    CGeneric1dFunction(m_ptr, SpectrumMode.LogMagnitude);

                // Updated only after the rebuild, so the comparison above fires once per diameter
                // change.
                m_selectedDiameter = m_selector.SelectedDiameter;
            }

            int t = Environment.TickCount;
            // On the first call m_lastSamplingTime is still 0, so this interval is the raw tick
            // count.
            m_lastSamplingInterval = t - m_lastSamplingTime;
            m_lastSamplingTime = t;                  

            Point p = m_selector.SelectedPoint;

            // Вычисление

            if (m_getSource)
            {
                // Channels that are hidden stay null so the native call skips them.
                float[] meanResult = null;
                float[] rmsdResult = null;

                if (m_showAverage)
                {
                    meanResult = m_resultS;
                }

                if (m_showRmsd)
                {
                    rmsdResult = m_rmsdBuffer;
                }
                

                CSpectrum0dGetSource(m_ptr, p.X, p.Y, meanResult,
                    m_onTimer, m_stats, m_hist, rmsdResult);
            }
            else
            {
                // Filled by the native call with the maximum and the minimum of the spectrum.
                float[] maxMin = new float[2] { 0, 0 };

                // With the average hidden, the spectrum is taken of the RMSD signal instead of the
                // mean.
                SignalType type = m_showAverage ? SignalType.Average : SignalType.RMSD;

                CSpectrum0dCalculate(m_ptr, p.X, p.Y, m_resultF, maxMin,
                    m_onTimer, m_intpLeft, m_intpRight, m_intpN, m_stats, m_hist, type);

                // Определить максимум

                m_max = maxMin[0];
                m_min = maxMin[1];

                // Определить частоту, соответствующую максимуму

                for (int f = 0; f < m_resultF.Length; f++)
                {
                    // Finds the first bin equal to the maximum exactly; for m_resultF {1, 5, 5}
                    // with max 5 the index becomes 1, and if no bin matches, m_maxIndex keeps its
                    // previous value.
                    if (m_resultF[f] == m_max)
                    {
                        m_maxIndex = f;   // Frequency index of maximum of spectrum
                        break;
                    }
                }
            }

            // Вычислить скалеограмму

            if (m_scaleogram != null)
            {
                // Run after the new sample is in, so NewRecRow below reads a reconstructed signal
                // that is up to date.
                m_scaleogram.Calculate();
            }

            // Запись в файл

            if (m_rec != null)
            {
                // Records the element at the last buffer index, m_length - 1.
                NewRecRow(m_length - 1);
            }

            // Для RTImageProc: сообщение о том, что спектр вычислен и его можно растеризировать

            if (this.Calculated != null)
            {
                // Raised last, after the buffers, scaleogram and recording row are all updated.
                Calculated(this, new EventArgs());
            }
        }

        /// <summary>
        /// Обеспечивает явную утилизацию объекта 
        /// </summary>
        public void
        Dispose()
        {
            Dispose(true);
        }

        protected virtual void
        Dispose(bool bDisposing)
        {
            // The zero check and the reset below make a second Dispose, or the finalizer after
            // Dispose, a no-op on the native side.
            if (m_ptr != IntPtr.Zero)
            {
                DisposeCSpectrum0d(m_ptr);

                m_ptr = IntPtr.Zero;
            }

            // The finalizer is suppressed only on explicit disposal; the finalizer path calls with
            // false.
            if (bDisposing)
                GC.SuppressFinalize(this);
        }

        ~Spectrum0d()
        {
            Dispose(false);
        }

        // IModel Члены

        /// <summary>
        /// Возвращает объект Selector для фронтэнда.
        /// </summary>
        public Selector
        GetSelector()
        {
            // The PointSelector is handed out as its Selector base type.
            return m_selector;
        }

        /// <summary>
        /// Очищает буфер спектров временной развёртки
        /// </summary>
        public void
        ClearBuffer()
        {
            // Restarting m_systime and m_count makes m_interval measure only the samples after the
            // clear.
            CSpectrum0dClearBuffer(m_ptr);

            m_systime = Environment.TickCount;
            m_interval = 0;
            m_count = 0;
        }

        /// <summary>
        /// Задаёт режим вычислений: по таймеру или по внешней команде
        /// </summary>
        /// <param name="onTimer">Режим по таймеру?</param>
        public void
        SetUpdateMode(bool onTimer)
        {
            // Switching to timer mode clears the buffer and restarts interval timing; switching
            // back to external mode keeps the buffered data.
            if (onTimer == m_onTimer)
                return;

            if (onTimer)
                ClearBuffer();

            m_onTimer = onTimer;
        }

        /// <summary>
        /// Возвращает экземпляр класса, являющийся вычислителем из цепи "модели" спектра временной развёртки
        /// </summary>
        public IModel
        GetParentModel()
        {
            // Null marks this model as having no parent in the model chain.
            return null;
        }

        /// <summary>
        /// Обеспечивает явную утилизацию модели
        /// </summary>
        public void
        DisposeModel()
        {
            Dispose();
        }

        /// <summary>
        /// Pairs a recorded quantity with the column name written to the recording header.
        /// </summary>
        private struct RecValue
        {
            public enum RecValueTypes {Average, Deviation, Variance, VariationCoefficient, Filtered};

            public RecValueTypes type;
            public string name;

            public RecValue(RecValueTypes type)
            {
                this.type = type;

                switch (type)
                {
                    case RecValueTypes.Average:
                        this.name = "Average";
                        break;

                    case RecValueTypes.Variance:
                        this.name = "Variance";
                        break;

                    case RecValueTypes.Filtered:
                        this.name = "Filter";
                        break;

                    case RecValueTypes.Deviation:
                        this.name = "Deviation";
                        break;

                    case RecValueTypes.VariationCoefficient:
                        this.name = "Coefficient of variation";
                        break;

                    // None of the defined kinds reaches this branch.
                    default:
                        this.name = "";
                        break;
                }
            }
        }

        public event EventHandler RecordingStarted;
        public event EventHandler RecordingStopped;
        /// <summary>
        /// Its order is the column order: StartRecording builds it and NewRecRow walks it in the
        /// same order.
        /// </summary>
        private List<RecValue> m_recValues;

        public void
        StartRecording()
        {
            // A fresh NumberFormatInfo with '.' as the separator keeps decimals independent of the
            // user's locale.
            NumberFormatInfo numberFormat = new NumberFormatInfo();

            numberFormat.NumberDecimalSeparator = ".";

            // Close previous rec file

            if (m_rec != null)
            {
                // Only one recording file is open at a time; starting again closes the previous
                // one.
                m_rec.Close();
            }

            // Comments for file

            string comments =
                "Timebase: selector diameter = " +
                    (m_selectedDiameter * AppSettings.PixelLength).ToString(numberFormat) +
                    AppSettings.PixelUnits;

            // Filtered values are recorded only when a scaleogram exists and has reconstruction
            // enabled.
            bool isFilteredSignal = m_scaleogram != null && m_scaleogram.ReconstructionEnabled;

            if (isFilteredSignal)
            {
                double scale1 = Math.Round(m_scaleogram.YToScale(m_scaleogram.m_recY1), 2);
                double scale2 = Math.Round(m_scaleogram.YToScale(m_scaleogram.m_recY2), 2);

                comments += ", filtration scales = (" + Math.Round(scale1, 2).ToString(numberFormat) + " - " +
                    Math.Round(scale2, 2).ToString(numberFormat);

                // Seconds per sample, used to turn scales in samples into seconds: with m_interval
                // 50 ms, scale 20 becomes 1 s.
                double sInTick = m_interval / 1000.0;

                comments += ")p, (" + Math.Round(scale1 * sInTick, 2).ToString(numberFormat) + " - " +
                    Math.Round(scale2 * sInTick, 2).ToString(numberFormat) + ")s";
            }

            // The pixel-scale line is added only when the scale differs from the default of 1 with
            // unit "п".
            if (AppSettings.PixelLength != 1 || AppSettings.PixelUnits != "п")
            {
                comments += "\n# 1 pixel = " + AppSettings.PixelLength.ToString(numberFormat) + AppSettings.PixelUnits;
            }

            // Values for recording

            if (m_recValues != null)
            {
                m_recValues.Clear();
            }
            else
            {
                m_recValues = new List<RecValue>();
            }

            // Columns are added as Average, then Variance, Deviation and coefficient of variation,
            // then Filtered; with both flags on and no filter that makes four columns.
            if (m_showAverage)
            {
                m_recValues.Add(new RecValue(RecValue.RecValueTypes.Average));
            }

            if (m_showRmsd)
            {
                m_recValues.Add(new RecValue(RecValue.RecValueTypes.Variance));
                m_recValues.Add(new RecValue(RecValue.RecValueTypes.Deviation));
                m_recValues.Add(new RecValue(RecValue.RecValueTypes.VariationCoefficient));
            }

            if (isFilteredSignal)
            {
                m_recValues.Add(new RecValue(RecValue.RecValueTypes.Filtered));
            }

            // Values names

            string recValsNames = "";

            // Each name is followed by ';', so the names read as
            // "Average;Variance;Deviation;Coefficient of variation;".
            foreach (RecValue val in m_recValues)
            {
                recValsNames += val.name + ";";
            }

            // The file is opened with the column count and names that NewRecRow has to match.
            m_rec = new PoiTextFile("Временная развертка", "",
                comments, m_recValues.Count, recValsNames);

            // Raise Start recording event

            if (RecordingStarted != null)
                RecordingStarted(this, new EventArgs());
        }
        
        private void
        NewRecRow(int index)
        {
            double[] values = new double[m_recValues.Count];

            // The average is read from m_resultS even when the average channel is not recorded.
            double avg = m_resultS[index];
            // Without an RMSD buffer the deviation is taken as 0, so Variance, Deviation and the
            // coefficient are then 0.
            double rmsd = m_rmsdBuffer == null ? 0 : m_rmsdBuffer[index];

            for (int i = 0; i < m_recValues.Count; i++)
            {
                switch (m_recValues[i].type)
                {
                    case RecValue.RecValueTypes.Average:
                        values[i] = avg;
                        break;
                    case RecValue.RecValueTypes.Deviation:
                        values[i] = rmsd;
                        break;
                    case RecValue.RecValueTypes.Variance:
                        // Variance is the square of the RMSD value: 0.5 gives 0.25.
                        values[i] = rmsd * rmsd;
                        break;
                    case RecValue.RecValueTypes.VariationCoefficient:
                        // A zero mean is replaced by 0.1 as the divisor, so rmsd 0.5 with avg 0
                        // gives 5.
                        if (avg == 0)
                        {
                            values[i] = rmsd / 0.1;
                        }
                        else
                        {
                            values[i] = rmsd / avg;
                        }
                        break;
                    case RecValue.RecValueTypes.Filtered:
                        // Reads the reconstructed signal at the same index as the other values.
                        values[i] = m_scaleogram.ReconstructedSignal[index];
                        break;
                }
            }

            Trace.WriteLine(m_lastSamplingInterval);

            // The row is stamped with the tick count of the latest Calculate, in milliseconds.
            m_rec.NewRow(LastSamplingTime, values);
        }

        /// <summary>
        /// Остановить запись спектров в файл
        /// </summary>
        public void
        StopRecording()
        {
            // Calling this while not recording does nothing and raises no event.
            if (m_rec == null)
                return;

            m_rec.Close();
            m_rec = null;

            // Raise event
            if (RecordingStopped != null)
                RecordingStopped(this, new EventArgs());
        }

        /// <summary>
        /// Сохранить текущий результат работы в текстовый файл
        /// </summary>
        protected override
        void SaveAnything(float[] res, float[] rec, bool bCorr)
        {
            String sDirName = "Временная развертка";

            // The folder is relative to the current working directory and is created on first
            // save.
            if (!Directory.Exists(sDirName))
                Directory.CreateDirectory(sDirName);

            string baseName;

            if (bCorr)
                baseName = "Корреляция временной развертки";
            else if (m_getSource)
                baseName = "Временная развертка";
            else
                baseName = "Спектр временной развертки";

            // The time stamp in the name makes each save a new file; the text is written in the
            // system's default encoding.
            StreamWriter fwRes =
                new StreamWriter(sDirName + "\\" + baseName + " " +
                    DateTime.Now.ToString("yyyyMMdd-HHmmss") + ".txt", false, Encoding.Default);

            NumberFormatInfo numberFormat = new NumberFormatInfo();

            numberFormat.NumberDecimalSeparator = ".";

            double length = AppSettings.PixelLength;
            string units = AppSettings.PixelUnits;

            fwRes.WriteLine("# " + baseName);

            // Diameter

            fwRes.WriteLine("# Диаметр маркера = " +
                Math.Round(length * m_selectedDiameter).ToString(numberFormat) + units);

            // Filtration range

            bool reconstructionPerformed = m_scaleogram != null && m_scaleogram.ReconstructionEnabled &&
                (m_getSource | bCorr);

            if (reconstructionPerformed)
            {
                // The same scale bounds as in StartRecording, here written in the Russian header
                // form.
                float scale1 = m_scaleogram.YToScale(m_scaleogram.m_recY1);
                float scale2 = m_scaleogram.YToScale(m_scaleogram.m_recY2);


                string comment1 = "# Масштабы фильтрации = (" + Math.Round(scale1, 2).ToString(numberFormat) + " - " +
                    Math.Round(scale2, 2).ToString(numberFormat);

                double sInTick = m_interval / 1000.0;

                comment1 += ")п, (" + Math.Round(scale1 * sInTick, 2).ToString(numberFormat) + " - " +
                    Math.Round(scale2 * sInTick, 2).ToString(numberFormat) + ")с";

                fwRes.WriteLine(comment1);
            }

            // Pixel scale

            if (units != "п" || length != 1)
            {
                // Written only when the scale differs from the default 1 "п".
                fwRes.WriteLine("# масштаб 1п = " +
                    length.ToString(numberFormat) + units);
            }

            // Channels count

            fwRes.WriteLine("# Количество каналов");
            // Two channels when the reconstruction is written next to the source values.
            fwRes.WriteLine(reconstructionPerformed ? "2" : "1");

            // Samples count

            fwRes.WriteLine("# Количество точек");
            // The sample count is the length of m_resultS, which also bounds the loops below, so
            // res and rec must be at least this long.
            fwRes.WriteLine(m_resultS.Length.ToString());

            // Frequency

            fwRes.WriteLine("# Частота дискретизации");

            // The rate comes from the mean interval, e.g. 50 ms gives 20.
            fwRes.WriteLine((Math.Round(1000 / m_interval, 2)).ToString(numberFormat));

            // Start date

            String stStartDate = DateTime.Now.ToString("dd-MM-yyyy");

            // The date appears in the comment line and again as the value line.
            fwRes.WriteLine("# Дата начала записи (" + stStartDate + ")");
            fwRes.WriteLine(stStartDate);

            // Start time

            String stStartTime = DateTime.Now.ToString("HH:mm:ss");

            fwRes.WriteLine("# Время начала записи (" + stStartTime + ")");
            fwRes.WriteLine(stStartTime);

            // Channels names

            fwRes.WriteLine("# Названия каналов");

            // The channel names follow the same cases that choose the base name and the channel
            // count.
            if (reconstructionPerformed && bCorr)
                fwRes.WriteLine("Корреляция исходного сигнала; Корреляция восстановленного сигнала");
            else
                if (reconstructionPerformed)
                    fwRes.WriteLine("Исходный сигнал; Восстановленный сигнал");
                else
                    if (bCorr)
                        fwRes.WriteLine("Корреляция");
                    else if (m_getSource)
                        fwRes.WriteLine("Исходный сигнал");
                    else
                        fwRes.WriteLine("Значение спектра");

            // Samples values

            fwRes.WriteLine("# Значения отсчётов сигнала");

            // With reconstruction each line holds the source and reconstructed values separated by
            // a space, both rounded to two decimals.
            if (reconstructionPerformed)
            {
                for (int i = 0; i < m_resultS.Length; i++)
                {
                    fwRes.WriteLine(Math.Round(res[i], 2).ToString(numberFormat) +
                        " " + Math.Round(rec[i], 2).ToString(numberFormat));
                }
            }
            else
            {
                for (int i = 0; i < m_resultS.Length; i++)
                {
                    fwRes.WriteLine(Math.Round(res[i], 2).ToString(numberFormat));
                }
            }

            // Close file

            fwRes.Close();
            fwRes.Dispose();
        }

        public double
        Interval
        {
            // Mean milliseconds per sample since the last ClearBuffer.
            get { return m_interval; }
        }

        #region IModel Members

        public override bool
        CalculateHistogram
        {
            get
            {
                // Always true: this model always computes a histogram, and the setter ignores its
                // value.
                return true;
            }

            set
            {
                // Nothing to do
            }
        }

        public void
        StopActivity()
        {
            // Stopping the model's activity only ends the recording; the native object stays alive
            // until Dispose.
            StopRecording();
        }

        #endregion
    }
}

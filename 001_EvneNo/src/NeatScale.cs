using System;
using System.Collections.Generic;
using System.Windows.Forms;
           
namespace EvneNo
{
    /// <summary>
    /// Базовый класс для использования на координатной оси
    /// </summary>
    public class NeatScale
    {
        /// <summary>
        /// Признак переворачивания шкалы
        /// </summary>
        public bool IsReverse;
        /// <summary>
        /// Форматирование подписей
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        private string ShortFormat(double x)
        {
            // Rounds with NeatValue.Round, then returns the shorter of the plain and "0.0e+0"
            // forms. For example, 1234567 becomes "1.2e+6".
            System.Globalization.NumberFormatInfo nfi = new System.Globalization.NumberFormatInfo();
            nfi.NumberDecimalSeparator = ".";
            x = NeatValue.Round(x, 4);
            string res=x.ToString(nfi);
            string resSci=x.ToString("0.0e+0",nfi);
            if (res.Length > resSci.Length)
                return resSci;
            else
                return res;
        }

        /// <summary>
        /// Делегат форматирования подписей
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        public delegate string FormatArgument(double x);

        /// <summary>
        /// Определение графических отметок
        /// </summary>
        protected double m_min, m_max, m_minStep, m_labelStep;
        private FormatArgument m_format;

        /// <summary>
        /// Конструктор
        /// </summary>
        public NeatScale()
        {
            // The default label format; MainSettings.GetArgumentScale replaces it.
            format = new FormatArgument(ShortFormat);
        }

        /// <summary>
        /// Расчитывает шкалу путем попытки разбить на пол размеры шагов
        /// </summary>
        /// <param name="min">Минимальное значение</param>
        /// <param name="max">Максимальное значение</param>
        /// <param name="neatRange">Выравнивание по формату</param>
        public virtual void Create(double min, double max, bool neatRange)
        {
            // A flat range has no step, so it is widened by one on each side, as the views do.
            if (min == max) { min -= 1; max += 1; }
            CreateWithStep(min, max, LabelStep(min, max), neatRange);
        }

        /// <summary>
        ///  Расчитывает шкалу путем попытки разбить на пол размеры шагов
        /// </summary>
        /// <param name="min">Минимальное значение</param>
        /// <param name="max">Максимальное значение</param>
        /// <param name="step">Шаг</param>
        /// <param name="neatRange">Выравнивание по формату</param>
        protected virtual void CreateWithStep(double min, double max, double step, bool neatRange)
        {
            // The lists are reused between calls and cleared first. With neatRange the ends are
            // widened to label multiples. Example with step 1, min 0.3, max 9.7: labels 0 to 10
            // and range 0 to 10. Without neatRange the labels are 1 to 9 and the range is
            // unchanged.
            if (labels == null)
                labels = new List<double>();
            labels.Clear();
            if (graticules == null)
                graticules = new List<double>();
            graticules.Clear();
            m_min = min;
            m_max = max;
            m_labelStep = step;
            double labelValue = FirstLabel();
            // FirstLabel can land just under min through floating-point rounding.
            if (labelValue < min)
            {
                if (!neatRange)
                    labelValue += m_labelStep;
                else
                    m_min = labelValue;
            }
            if (min < labelValue && neatRange)
            {
                labelValue -= m_labelStep;
                m_min = labelValue;
            }
            while (labelValue <= max)
            {
                labels.Add(labelValue);
                labelValue += m_labelStep;
            }
            if (neatRange && labels[labels.Count - 1] != max)
            {
                labels.Add(labelValue);
                m_max = labelValue;
            }
        }

        /// <summary>
        /// Поиск целочисленной кратности для первой метки
        /// </summary>
        /// <returns></returns>
        protected double FirstLabel()
        {
            // The smallest multiple of the step that is at or above m_min.
            return Math.Ceiling(m_min / m_labelStep) * m_labelStep;
        }

        /// <summary>
        /// Расчитывает шаг шкалы для заданного отрезка
        /// </summary>
        /// <param name="min">Минимальное значение</param>
        /// <param name="max">Максимальное значение</param>
        /// <returns>Шаг</returns>
        protected double LabelStep(double min, double max)
        {
            double step; // шаг без учета признаков и разрядности
            // The range is split into 9 intervals. Because range/dp is at least 1, nst is at least
            // 1.5, so the step is always 2, 5 or 10 times a power of ten. Example with min 0, max
            // 100: range 11.1, dp 10, nst 1.61, step 20.
            double range = (max - min) / (11 - 2);
            double pwf = Math.Floor(Math.Log10(range));
            double dp = Math.Pow(10, pwf); // целочисленная разрядная позиция разницы между $max$ и $min$
            double nst = (range) / dp + 0.5;
            if (nst > 5)
                nst = 10;
            else if (nst > 2)
                nst = 5;
            else if (nst > 1)
                nst = 2;
            step = nst * dp;
            
            return step;
        }

        /// <summary>
        /// Вычисляет дополнительные деления шкалы
        /// </summary>
        /// <param name="n">Количество добавочных делений внутри между основными</param>
        public virtual void CreateGraticules(int n)
        {
            if (graticules == null)
                graticules = new List<double>();
            graticules.Clear();
            labels.Sort();
            // n subdivisions per label step, e.g. step 10 with n 4 gives a spacing of 2. k is
            // offset so that k % (n + 1) == 0 exactly on label positions, which are skipped. The
            // walk starts below labels[0], back toward m_min.
            double graticulesStep = m_labelStep / (n + 1);
            int k = n - Convert.ToInt32((labels[0] - m_min) / graticulesStep) + 1;
            double graticulesValue = labels[0] - (n - k + 1) * graticulesStep;
            while (graticulesValue < m_max)
            {
                if (k % (n + 1) != 0)
                    graticules.Add(graticulesValue);
                ++k;
                graticulesValue += graticulesStep;
            }
        }

        /// <summary>
        /// Значения, подлежащие вывода по оси рисок и подписей
        /// </summary>
        public List<double> labels;
        /// <summary>
        /// Добавочные риски
        /// </summary>
        public List<double> graticules;

        /// <summary>
        /// Линейное преобразование величины для представления в виде координат
        /// </summary>
        /// <param name="d"></param>
        /// <returns></returns>
        public virtual double LinearValue(double d)
        {
            return d;
        }

        /// <summary>
        /// Линейное максимальное значение
        /// </summary>
        public virtual double LinearMax
        {
            get { return m_max; }
        }

        /// <summary>
        /// Линейное минументое значение
        /// </summary>
        public virtual double LinearMin
        {
            get { return m_min; }
        }

        /// <summary>
        /// Разность машстабной и минимальной величины
        /// </summary>
        public virtual double LinearRange
        {
            get { return m_max - m_min; }
        }

        /// <summary>
        /// Максимальное значение в настоящих единицах
        /// </summary>
        public virtual double Max
        {
            get { return m_max; }
        }

        /// <summary>
        /// Минимальное значение в настоящих единицах
        /// </summary>
        public virtual double Min
        {
            get { return m_min; }
        }

        /// <summary>
        /// Делегат для вывода текста
        /// </summary>
        public virtual FormatArgument format
        {
            get 
            {
                return m_format;
            }
            set
            {
                m_format = value;
            }
        }
    }

    /// <summary>
    /// Логарифмическая шкала
    /// </summary>
    public class NeatLogScale : NeatScale
    {
        private double logBase; // основание логарифма
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="logBase">Основание, 10 или e</param>
        public NeatLogScale(double logBase)
        { this.logBase = logBase; }
        /// <summary>
        /// Расчет координатной оси
        /// </summary>
        /// <param name="min">Минимальное значение</param>
        /// <param name="max">Максимальное значение</param>
        /// <param name="neatRange">Выравнивать по формату</param>
        public override void Create(double min, double max, bool neatRange)
        {
            if (labels == null)
                labels = new List<double>();
            labels.Clear();
            if (graticules == null)
                graticules = new List<double>();
            graticules.Clear();
            // An infinite or NaN bound leaves both lists empty and m_min/m_max unchanged.
            if (double.IsInfinity(max) || double.IsNaN(max))
                return;
            if (double.IsInfinity(min) || double.IsNaN(min))
                return;
            m_min = min; m_max = max;
            double current;
            double logBase = this.logBase;
            if (min > 0)
            {
                // Starts at the first power at or above min. With neatRange it steps one power
                // lower, so min becomes a power. Example, base 10, min 3, max 250: labels 1, 10,
                // 100, 1000 and range 1 to 1000, with 2 to 9 times each power as graticules.
                current = Math.Pow(this.logBase, Math.Ceiling(Math.Log(min, logBase)));
                if (current != min && neatRange)
                    m_min = current /= logBase;
                // The multiples of the power below the first label that lie in the range; a range
                // within one decade has only these.
                if (this.logBase == 10)
                {
                    for (int i = 2; i <= 9 && current / logBase * i <= m_max; ++i)
                    {
                        if (current / logBase * i > m_min)
                            graticules.Add(current / logBase * i);
                    }
                }
                while (current <= max || (neatRange && labels[labels.Count - 1] < max))
                {
                    labels.Add(current);
                    if (this.logBase == 10)
                    {
                        for (int i = 2; i <= 9; ++i)
                        {
                            double d = current * i;
                            if (d > m_max && !neatRange)
                                break;
                            if (d > m_min)
                                graticules.Add(d);
                        }
                    }
                    current *= logBase;
                }
                if (neatRange)
                    m_max = labels[labels.Count - 1];
            }
            else
            {
                // Logarithms of nonpositive min are undefined, so labels run downward from the
                // largest power at or below max. It stops below min or at 9 labels.
                current = Math.Pow(this.logBase, Math.Floor(Math.Log(max, logBase)));
                while (current >= min && labels.Count < 9)
                {
                    labels.Insert(0, current);
                    current /= logBase;
                    if (this.logBase == 10 && current > 0)
                    {
                        for (int i = 2; i < 9; ++i)
                        {
                            double d = current * i;
                            if (d > max)
                                break;
                            if (d > min)
                                graticules.Add(d);
                        }
                    }
                }
            }
            // When no power of the base fits the range, the graticule values serve as labels.
            if (labels.Count == 0)
            {
                for (int i = 0; i < graticules.Count; ++i)
                {
                    labels.Add(graticules[i]);
                }
                graticules.Clear();
            }
            labels.Sort();
        }

        /// <summary>
        /// Вычисляет линейное значение  на координатной оси системы координат графика
        /// </summary>
        /// <param name="d"></param>
        /// <returns></returns>
        public override double LinearValue(double d)
        {
            return Math.Log(d, logBase);
        }

        /// <summary>
        /// Линейное максимальное значение
        /// </summary>
        public override double LinearMax
        {
            get { return Math.Log(m_max, logBase); }
        }

        /// <summary>
        /// Линейное минимальное значение
        /// </summary>
        public override double LinearMin
        {
            get { return Math.Log(m_min, logBase); }
        }

        /// <summary>
        /// Линейная область
        /// </summary>
        public override double LinearRange
        {
            get { return LinearMax - LinearMin; }
        }

        /// <summary>
        /// Максимальное выводимое значение
        /// </summary>
        public override double Max
        {
            get { return LinearValue(m_max) * logBase; }
        }

        /// <summary>
        /// Минимальное выводимое значение
        /// </summary>
        public override double Min
        {
            get { return LinearValue(m_min) * logBase; }
        }

        /// <summary>
        /// Вычисляет дополнительные деления шкалы
        /// </summary>
        /// <param name="n">Количество добавочных делений внутри между основными</param>
        public override void CreateGraticules(int n)
        {
            
        }
    }

    /// <summary>
    /// Временная шкала
    /// </summary>
    public class StandardTimeScale : NeatScale
    {
        /// <summary>
        /// Intervals in seconds.
        /// </summary>
        const int day = 24 * 3600;
        const int hour = 3600;
        const int minute = 60;
        const int minLabelCount = 3;
        const int maxLabelCount = 8;

        /// <summary>
        /// Расчет по типу
        /// </summary>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <param name="neatRange"></param>
        public override void Create(double min, double max, bool neatRange)
        {
            if (labels == null)
                labels = new List<double>();
            if (graticules == null)
                graticules = new List<double>();
            labels.Clear();
            graticules.Clear();
            double span = max - min;

            // Дней
            if (span / day >= minLabelCount)
            {
                base.Create(min / day, max / day, neatRange);
                // Back to seconds, keeping the range base.Create widened to whole labels.
                m_min *= day;
                m_max *= day;
                for (int i = 0; i < labels.Count; i++)
                {
                    labels[i] *= day;
                }
                m_labelStep *= day;
                return;
            }
            // Часы
            if (span / minute >= minLabelCount)
            {
                // Steps run from largest to smallest. The last step giving 3 to 8 labels wins. If
                // a step exceeds 8 labels before any fit, it is taken at once. Example for 2 h: 30
                // min gives 4 and 15 min gives 8, so the step is 15 min. Because span is at least
                // 3 minutes here, the one-minute step always yields at least 3 labels.
                double[] steps = { 12*hour, 6*hour, 3*hour, hour, 30*minute, 15*minute, 10*minute, 5*minute, minute };
                double step=0;
                for (int i = 0; i < steps.Length; i++)
                {
                    int labelCount = (int)(span / steps[i]);
                    if (labelCount >= minLabelCount && labelCount <= maxLabelCount)
                        step = steps[i];
                    if (step == 0 && labelCount > maxLabelCount)
                    {
                        step = steps[i];
                        break;
                    }
                }
                CreateWithStep(min, max, step, neatRange);
                return;
            }

            // Under 3 minutes, a plain seconds scale.
            base.Create(min, max, neatRange);
            return;
        }

        /// <summary>
        /// Вычисляет дополнительные деления шкалы
        /// </summary>
        /// <param name="n">Количество добавочных делений внутри между основными</param>
        public override void CreateGraticules(int n)
        {

        }
    }

    /// <summary>
    /// Временная шкала логарифмическая
    /// </summary>
    public class LogTimeScale : NeatScale
    {
        const int day = 24 * 3600;
        const int hour = 3600;
        const int minute = 60;
        const int minLabelCount = 3;
        const int maxLabelCount = 20;

        public override void Create(double min, double max, bool neatRange)
        {
            // min must be positive for the logarithms below.
            m_min = min;
            m_max = max;
            if (labels == null)
                labels = new List<double>();
            if (graticules == null)
                graticules = new List<double>();
            labels.Clear();
            graticules.Clear();

            // рассчитывается диапазон в которых надо построить шкалу для дней,часов,минут и секунд
            double diskret = Math.Log10(max / min);  // глубина представления графика в десятичных порядках
            double range = Math.Log10(1*minute / min); // уменьшение в порядках до начала времени, делнного на десять
            
            double range_day = max / day;
            double range_start = Math.Max(min / day, 1.0);
            // дневная шкала устанавливается всегда и нет такого графика, на котором не была бы видна
            double thisLabel = Math.Pow(10, Math.Ceiling(Math.Log10(range_start)));
            for (; thisLabel <= range_day; thisLabel *= 10)
            {
                labels.Add(thisLabel*day);
            }
            // часовая шкала ставится всегда, если глубина больше часа
            double[] times = new double[] { 12 * hour,  hour, 10 * minute,  minute };
            // The fixed marks are ordered from largest to smallest, so the first one below min
            // ends the loop.
            for(int i=0;i<times.Length;++i)
            {
                if (times[i] < min)
                    break;
                if(times[i] <= max)
                    labels.Add(times[i]);
            }
            // минутная шкала ставится, если график заметен, (его не будет видно только в том случае, если глубина графика меньше минуты)
            if (range > 0 && range > diskret * 0.25)
            {
                thisLabel = Math.Pow(10, Math.Ceiling(Math.Log10(min)));
                for (; thisLabel < minute; thisLabel *= 10)
                {
                    labels.Add(thisLabel);
                }
            }
            labels.Sort();
            // Replaces the label delegate each time Create runs.
            format = new FormatArgument(Format);
        }

        /// <summary>
        /// Форматирование временного представления деления дневной шкалы
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        public static string Format(double x)
        {
            // Example: 90061.5 gives "1д 1ч 1м 1.5с", and 0 gives an empty string. Zero parts are
            // omitted.
            double d=(int)(x / day);
            double h = (int)((x - d*day) / hour);
            double m = (int)((x-d*day-h*hour) / minute);
            double s = (x - d * day - h * hour - m * minute);
            string res = "";
            if (d >= 1)
                res += Convert.ToInt32(d).ToString() + "д ";
            if (h >= 1)
                res += Convert.ToInt32(h).ToString() + "ч ";
            if (m >= 1)
                res += Convert.ToInt32(m).ToString() + "м ";
            if(s>0)
                res += s.ToString(MainSettings.m_nfi) + "с";
            return res.Trim();
        }

        /// <summary>
        /// Линейная максимальная метка
        /// </summary>
        public override double LinearMax
        {
            get
            {
                return LinearValue(m_max);
            }
        }

        /// <summary>
        /// Линейная минимальная метка
        /// </summary>
        public override double LinearMin
        {
            get
            {
                return LinearValue(m_min);
            }
        }

        /// <summary>
        /// Линейный разброс экстремумов
        /// </summary>
        public override double LinearRange
        {
            get
            {
                return LinearMax - LinearMin;
            }
        }

        /// <summary>
        /// Вычисление линейной величины
        /// </summary>
        /// <param name="d"></param>
        /// <returns></returns>
        public override double LinearValue(double d)
        {
            return Math.Log(d, 10);
        }

        /// <summary>
        /// Вычисляет дополнительные деления шкалы
        /// </summary>
        /// <param name="n">Количество добавочных делений внутри между основными</param>
        public override void CreateGraticules(int n)
        {

        }
    }

    /// <summary>
    /// Целочисленная координатная шкала
    /// </summary>
    public class IntegerScale : NeatScale
    {
        /// <summary>
        /// Расчет по заданному типу
        /// </summary>
        /// <param name="min"></param>
        /// <param name="max"></param>
        public void Create(int min, int max)
        {
            // The step is at least 1, so labels fall on integers. The double overload truncates
            // its bounds toward zero.
            double step = LabelStep(min, max);
            if (step < 1)
                step = 1;
            CreateWithStep(min, max, step, false);
        }

        /// <summary>
        /// расчет по типу
        /// </summary>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <param name="neatRange"></param>
        public override void Create(double min, double max, bool neatRange)
        {
            Create((int)min, (int)max);
        }

        /// <summary>
        /// Вычисляет дополнительные деления шкалы
        /// </summary>
        /// <param name="n">Количество добавочных делений внутри между основными</param>
        public override void CreateGraticules(int n)
        {
            if (graticules == null)
                graticules = new List<double>();
            graticules.Clear();
            // With a label step of 1 there is no integer position between labels.
            if (m_labelStep == 1)
                return;
            labels.Sort();
            double graticulesStep = m_labelStep / (n + 1);
            // Graticule spacing is kept at least 1, so dividing a small step by n + 1 can give
            // fewer subdivisions than n.
            if (graticulesStep < 1)
                graticulesStep = 1;
            int k = n - Convert.ToInt32((labels[0] - m_min) / graticulesStep) + 1;
            double graticulesValue = labels[0] - (n - k + 1) * graticulesStep;
            while (graticulesValue < m_max)
            {
                if (k % (n + 1) != 0)
                    graticules.Add(graticulesValue);
                ++k;
                graticulesValue += graticulesStep;
            }
        }
    }
}

/*
 * Turns one tab page's parameters into a call to a DataFile routine on the whole channel. That
 * call returns the id of a new channel, which is registered with a temporary log file. SetChannel
 * or SetFilterParam sets m_channel. btnApply_Click then runs Apply, which checks the page's boxes,
 * calls the routine and hands the id to AddChannel. AddChannel raises ChannelsAdded and then
 * FilterApplied. A frequency filter also pushes its band to the open spectrum views through
 * SendFilterParam. Tab indices, combo item orders and FilterNames are cast to and from enums, so
 * their orders must stay matched.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using EvneNo.MonteCarloSimulations;

namespace EvneNo.Filtration
{
    /// <summary>
    /// The filtration tool window of MainForm. The filter of the open page is applied to the whole
    /// record of the channel; the result becomes a new channel of the file, with a log of the steps
    /// applied.
    /// </summary>
    public class FiltrationForm : Form
    {
        /// <summary>
        /// By FilterTypes
        /// </summary>
        static readonly string[] FilterNames = { "Удаление тренда", "Выделение тренда", "Удаление выбросов",
            "Удаление ступенек", "Частотный фильтр", "Вейвлет-фильтр", "Квантование" };

        /// <summary>
        /// The wavelet filter page; MainForm hands it to each wavelet view (SetFiltrationControl).
        /// </summary>
        public FiltrationWavelet WaveletControl { get; } = new FiltrationWavelet();

        /// <summary>
        /// Both events are raised only from AddChannel, ChannelsAdded first, once per successful
        /// Apply.
        /// </summary>
        public event FilterAppliedEventHandler FilterApplied;
        public event ChannelsAddedEventHandler ChannelsAdded;

        /// <summary>
        /// Null until SetChannel or SetFilterParam runs; btnApply_Click refuses to apply while it
        /// is null.
        /// </summary>
        private Channel m_channel;

        public FiltrationForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Shows the window for the channel the filters apply to.
        /// </summary>
        public void SetChannel(Channel channel)
        {
            m_channel = channel;
            lblChannel.Text = "Канал: " + channel.Name;
            Show();
            Activate();
        }

        /// <summary>
        /// Takes the band picked on a spectrum: cut-off frequencies in Hz and the Butterworth order
        /// for the channel.
        /// </summary>
        public void SetFilterParam(double f1, double f2, int order, int channelId)
        {
            // The channel is looked up by id in the current list and used at once, replacing any
            // channel set earlier.
            m_channel = ChannelList.Current.GetById(channelId);
            lblChannel.Text = "Канал: " + m_channel.Name;
            // The spectrum view makes a band from zero low-pass and one up to the Nyquist frequency
            // high-pass (its last pixel reads just below it); band-reject, once chosen here, is kept.
            FrequencyFilterTypes type = f1 <= 0 ? FrequencyFilterTypes.ffLP :
                f2 >= 0.99 * ChannelList.NyquistFrequency ? FrequencyFilterTypes.ffHP :
                cmbFFType.SelectedIndex == (int)FrequencyFilterTypes.ffBR ? FrequencyFilterTypes.ffBR : FrequencyFilterTypes.ffBP;
            // Example with a Nyquist frequency of 50 Hz: f1 = 0, f2 = 10 gives low-pass; f1 = 5,
            // f2 = 49.6 (at least 49.5) gives high-pass; f1 = 5, f2 = 20 gives band-pass, or
            // band-reject if that was already selected. The cast needs the cmbFFType items in
            // FrequencyFilterTypes order.
            cmbFFType.SelectedIndex = (int)type;
            // Written with the same number format that Read parses, so the values survive Apply
            // unchanged.
            tbF1.Text = f1.ToString("G5", MainSettings.m_nfi);
            tbF2.Text = f2.ToString("G5", MainSettings.m_nfi);
            tbOrder.Text = order.ToString();
            // The frequency page is opened, so the next Apply uses this band.
            tabControl1.SelectedTab = tpFrequency;
        }

        private void btnApply_Click(object sender, EventArgs e)
        {
            // Every refusal comes back from Apply as a message string and is shown as a warning;
            // null means a channel was added.
            string error = m_channel == null ? "Не выбран канал" : Apply();
            if (error != null)
                MessageBox.Show(this, error, Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        private static bool Read(TextBox box, out double value)
        {
            // Parsed with the program's number format rather than the current culture, matching
            // how SetFilterParam writes the boxes.
            return double.TryParse(box.Text, NumberStyles.Float, MainSettings.m_nfi, out value);
        }

        /// <summary>
        /// Applies the filter of the open page; returns why it is refused, or null.
        /// </summary>
        private string Apply()
        {
            // Every branch below sets type, id and step, or returns a message before any DataFile
            // call is made.
            IntPtr df = ChannelList.m_dataFile;
            int chan = m_channel.id, id, count = 0, degree, order;
            double a = 0, b = 0;
            FilterTypes type;
            string step;
            // The selected tab picks the filter: 0 trend, 1 spikes, 2 steps, 3 frequency, 4
            // wavelet, anything else quantization. This follows the order of the Page calls in
            // InitializeComponent.
            switch (tabControl1.SelectedIndex)
            {
                case 0:
                    if (!int.TryParse(tbDegree.Text, out degree))
                        return "Не задана степень полинома";
                    // For example, with 1000 points the degree must be 0 to 999.
                    if (degree < 0 || degree >= ChannelList.m_header.npoints)
                        return "Степень полинома должна быть от 0 до " + (ChannelList.m_header.npoints - 1);
                    // Both trend filters share one page and call; the radio button picks removal
                    // or extraction.
                    type = rbExtractTrend.Checked ? FilterTypes.TrendExtraction : FilterTypes.TrendRemoval;
                    id = DataFile.RemoveTrend(df, chan, degree, rbExtractTrend.Checked);
                    step = "степень полинома " + degree;
                    break;
                case 1:
                    if (!Read(tbThreshold, out a))
                        return "Не задан порог";
                    if (a <= 0)
                        return "Порог должен быть больше нуля";
                    type = FilterTypes.SpikeRemoval;
                    // count comes back by reference as the number of samples replaced. The
                    // interpolation combo's item order must match InterpolationType.
                    id = DataFile.RemoveSpikes(df, chan, (float)a, (InterpolationType)cmbInterpolation.SelectedIndex, ref count);
                    // The log quotes the threshold text as typed, not the parsed value.
                    step = string.Format("порог {0} СКО, заполнение {1}; заменено отсчетов: {2}", tbThreshold.Text, cmbInterpolation.Text, count);
                    break;
                case 2:
                    if (!Read(tbHeight, out a))
                        return "Не задана высота ступеньки";
                    if (a <= 0)
                        return "Высота ступеньки должна быть больше нуля";
                    type = FilterTypes.StepRemoval;
                    id = DataFile.RemoveSteps(df, chan, (float)a, ref count);
                    step = string.Format("высота {0}; удалено ступенек: {1}", tbHeight.Text, count);
                    break;
                case 3:
                    // Low-pass has only the upper cut-off, high-pass only the lower one.
                    FrequencyFilterTypes ft = (FrequencyFilterTypes)cmbFFType.SelectedIndex;
                    double nyquist = ChannelList.NyquistFrequency;
                    bool lp = ft == FrequencyFilterTypes.ffLP, hp = ft == FrequencyFilterTypes.ffHP;
                    // The || and && short-circuit, so low-pass never reads tbF1 and high-pass
                    // never reads tbF2. Those boxes may be empty, and a or b keeps its initial 0.
                    if (!int.TryParse(tbOrder.Text, out order) || !lp && !Read(tbF1, out a) || !hp && !Read(tbF2, out b))
                        return "Не заданы частоты среза или порядок фильтра";
                    if (order < 1)
                        return "Порядок фильтра должен быть не меньше 1";
                    a = lp ? 0 : a;
                    b = hp ? nyquist : b;
                    // With a Nyquist frequency of 50 Hz: low-pass F2 = 10 becomes 0 to 10 and
                    // passes, since the a <= 0 test is skipped. High-pass F1 = 5 becomes 5 to 50
                    // and passes. Band-pass 20 to 10 is refused because a >= b.
                    if (!lp && a <= 0 || a >= b || b > nyquist)
                        return string.Format(MainSettings.m_nfi, "Частоты среза должны лежать между 0 и {0} Гц, нижняя ниже верхней", nyquist);
                    type = FilterTypes.SimpleFF;
                    FFParam fp = new FFParam { order = order, type = (int)ft, lowFrequency = a, highFrequency = b };
                    id = DataFile.FrequencyFilter(df, chan, ref fp);
                    step = string.Format(MainSettings.m_nfi, "{0}, {1:G5} - {2:G5} Гц, порядок {3}", cmbFFType.Text, a, b, order);
                    // Only the frequency page sends its band back to the spectrum views.
                    SendFilterParam(a, b, order, ft);
                    break;
                case 4:
                    FiltrationWavelet w = WaveletControl;
                    // The wavelet page's properties are checked here, since that control is not
                    // validated elsewhere in this form.
                    if (w.LowerScale <= 0 || w.UpperScale <= w.LowerScale || w.Resolution < 1)
                        return "Масштабы должны быть больше нуля, нижний меньше верхнего, разрешение не меньше 1";
                    type = FilterTypes.Wavelet;
                    WaveletFilterParam wp = new WaveletFilterParam { lowerScale = w.LowerScale, upperScale = w.UpperScale,
                        wavelet = (int)w.Wavelet, resolution = w.Resolution, extMethod = (int)w.PaddingMethod };
                    id = DataFile.WaveletFilter(df, chan, ref wp);
                    // WaveletFunctions is indexed by the same wavelet number passed to
                    // WaveletFilter.
                    step = string.Format(MainSettings.m_nfi, "вейвлет {0}, масштабы {1} - {2}, разрешение {3}, дополнение {4}",
                        WaveletParam.WaveletFunctions[wp.wavelet], wp.lowerScale, wp.upperScale, wp.resolution,
                        w.PaddingMethod == DataPaddingMethod.Mirror ? "зеркальное" : "краевыми значениями");
                    break;
                default:
                    if (!Read(tbStep, out a))
                        return "Не задан шаг квантования";
                    if (a <= 0)
                        return "Шаг квантования должен быть больше нуля";
                    type = FilterTypes.Quantization;
                    id = DataFile.Quantize(df, chan, a, cbNoise.Checked);
                    step = "шаг " + tbStep.Text + (cbNoise.Checked ? ", с шумом" : "");
                    break;
            }
            // A negative id from any routine means the channel was not found; nothing is added
            // then.
            if (id < 0)
                return "Канал не найден в файле";
            AddChannel(type, id, step);
            return null;
        }

        /// <summary>
        /// Adds the new channel to the list, its log going on from the log of the channel filtered.
        /// </summary>
        private void AddChannel(FilterTypes type, int id, string step)
        {
            // The name is the source channel's name plus the FilterNames entry for the type, so
            // FilterNames must follow the FilterTypes order.
            string name = m_channel.Name + " (" + FilterNames[(int)type] + ")";
            // The new channel keeps the source channel's sourceChannel, so a chain of filters
            // refers back to one origin.
            Channel c = new Channel(name, id, ChannelList.Current, m_channel.sourceChannel);
            // Each filtered channel gets its own copy of the whole log. That is the parent's log
            // file read in full, or a first line naming the parent when it has none, with one line
            // added for this step.
            string log = m_channel.logFileName != null ? File.ReadAllText(m_channel.logFileName) :
                "Исходный канал: " + m_channel.Name + Environment.NewLine;
            // GetTempFileName creates an empty file with a unique name, which WriteAllText then
            // overwrites.
            c.logFileName = Path.GetTempFileName();
            File.WriteAllText(c.logFileName, log + FilterNames[(int)type] + ": " + step + Environment.NewLine);
            ChannelList.Current.Add(c);
            // ChannelsAdded takes parallel arrays, here of one name and one id.
            ChannelsAdded?.Invoke(new[] { name }, new[] { id }, false);
            FilterApplied?.Invoke(this, new FilterAppliedArgs { Type = type, Source = m_channel, Result = c });
        }

        /// <summary>
        /// Shows the band applied, of the type chosen here, on the channel's spectra.
        /// </summary>
        private void SendFilterParam(double f1, double f2, int order, FrequencyFilterTypes type)
        {
            // Outside an MDI parent there are no sibling views to update.
            if (MdiParent == null)
                return;
            foreach (Form form in MdiParent.MdiChildren)
            {
                // Each MDI child is asked, through ViewForm's indexer, for its view of this
                // channel id. Children that are not ViewForms, or whose view is not a
                // SpectrumView, are skipped.
                SpectrumView view = (form as ViewForm)?[m_channel.id] as SpectrumView;
                if (view != null)
                    view.SetFilterParam(f1, f2, order, type);
            }
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // MainForm keeps this one window, so the user's close only hides it.
            if (e.CloseReason == CloseReason.UserClosing)
            {
                // Cancelling and hiding keeps m_channel and the entered values for the next
                // SetChannel. Other close reasons, such as the application closing, go through.
                e.Cancel = true;
                Hide();
            }
            base.OnFormClosing(e);
        }

        private Label lblChannel;
        private TabControl tabControl1;
        private TabPage tpFrequency;
        private RadioButton rbRemoveTrend, rbExtractTrend;
        private TextBox tbDegree, tbThreshold, tbHeight, tbF1, tbF2, tbOrder, tbStep;
        private ComboBox cmbInterpolation, cmbFFType;
        private CheckBox cbNoise;
        private Button btnApply;

        /// <summary>
        /// Pages are appended in call order, and that order fixes the tab indices Apply switches
        /// on.
        /// </summary>
        private TabPage Page(string text)
        {
            TabPage page = new TabPage(text);
            tabControl1.TabPages.Add(page);
            return page;
        }

        private static void Caption(TabPage page, int row, string text)
        {
            // Rows are 27 pixels apart; a caption sits 3 pixels lower than the box of the same row
            // so the text lines up.
            page.Controls.Add(new Label { Text = text, AutoSize = true, Location = new Point(12, 15 + 27 * row) });
        }

        private static TextBox Box(TabPage page, int row, string caption, string name, string text)
        {
            Caption(page, row, caption);
            TextBox box = new TextBox { Name = name, Text = text, BorderStyle = BorderStyle.FixedSingle,
                TextAlign = HorizontalAlignment.Right, Location = new Point(160, 12 + 27 * row), Size = new Size(82, 20) };
            page.Controls.Add(box);
            return box;
        }

        private static ComboBox Combo(TabPage page, int row, string caption, string name, params string[] items)
        {
            Caption(page, row, caption);
            ComboBox combo = new Controls.FlatComboBox { Name = name, DropDownStyle = ComboBoxStyle.DropDownList,
                Location = new Point(160, 12 + 27 * row), Size = new Size(130, 21) };
            combo.Items.AddRange(items);
            // Index 0 is selected up front, so every cast of SelectedIndex in Apply gets a valid
            // value.
            combo.SelectedIndex = 0;
            page.Controls.Add(combo);
            return combo;
        }

        /// <summary>
        /// Builds the six pages in Apply's index order, keeps the frequency page in tpFrequency for
        /// SetFilterParam, and hosts WaveletControl on the wavelet page.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.lblChannel = new Label { Name = "lblChannel", AutoSize = true, Location = new Point(8, 8) };
            this.tabControl1 = new TabControl { Name = "tabControl1", Location = new Point(4, 28), Size = new Size(440, 214) };
            // Pages in the order of FilterTypes, the two trend filters on one page.
            TabPage page = Page("Тренд");
            this.rbRemoveTrend = new RadioButton { Name = "rbRemoveTrend", Text = "Удалить тренд", Checked = true,
                AutoSize = true, Location = new Point(12, 12) };
            this.rbExtractTrend = new RadioButton { Name = "rbExtractTrend", Text = "Выделить тренд",
                AutoSize = true, Location = new Point(12, 36) };
            page.Controls.Add(rbRemoveTrend);
            page.Controls.Add(rbExtractTrend);
            this.tbDegree = Box(page, 2, "Степень полинома", "tbDegree", "1");
            page = Page("Выбросы");
            this.tbThreshold = Box(page, 0, "Порог, СКО", "tbThreshold", "3");
            this.cmbInterpolation = Combo(page, 1, "Заполнение", "cmbInterpolation", "линейное", "сплайном", "по Фурье");
            page = Page("Ступеньки");
            this.tbHeight = Box(page, 0, "Высота ступеньки", "tbHeight", "");
            page = tpFrequency = Page("Частоты");
            this.cmbFFType = Combo(page, 0, "Фильтр", "cmbFFType", "нижних частот", "верхних частот", "полосовой", "режекторный");
            this.tbF1 = Box(page, 1, "Нижняя частота, Гц", "tbF1", "");
            this.tbF2 = Box(page, 2, "Верхняя частота, Гц", "tbF2", "");
            this.tbOrder = Box(page, 3, "Порядок", "tbOrder", "2");
            page = Page("Вейвлет");
            this.WaveletControl.Location = new Point(3, 3);
            page.Controls.Add(this.WaveletControl);
            page = Page("Квантование");
            this.tbStep = Box(page, 0, "Шаг квантования", "tbStep", "");
            this.cbNoise = new CheckBox { Name = "cbNoise", Text = "Добавлять шум (± шаг / 2)", AutoSize = true,
                Location = new Point(12, 42) };
            page.Controls.Add(cbNoise);
            this.btnApply = new Button { Name = "btnApply", Text = "Применить", FlatStyle = FlatStyle.Popup,
                Location = new Point(356, 248), Size = new Size(88, 24) };
            this.btnApply.Click += new EventHandler(this.btnApply_Click);
            // 
            // FiltrationForm
            // 
            this.ClientSize = new Size(448, 278);
            this.Controls.Add(this.lblChannel);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.btnApply);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.StartPosition = FormStartPosition.Manual;
            this.Name = "FiltrationForm";
            this.Text = "Фильтрация";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}

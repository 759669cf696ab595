/*
 * Hosts an MDI workspace for at most one open data file. Opening a file loads its header, builds
 * the channel list and the channel panel, and routes every panel's Command event into one
 * dispatcher. That dispatcher reuses one view window per view type, creates a new color-plot
 * window with its own native object per request, or hands the channel to the persistent filtration
 * window. A plot width changed in any window is copied to all the others. Closing the file, or the
 * main form, closes view windows first, then disposes the panel and the native file handle.
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace EvneNo
{
    /// <summary>
    /// Shows the progress of a long native calculation, in percent.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int ProgressProc(int percent);

    /// <summary>
    /// Главное окно: родитель панели каналов, окон представлений и окна фильтрации
    /// </summary>
    public class MainForm : Form
    {
        /// <summary>
        /// Static, so the delegate handed to the native library stays alive.
        /// </summary>
        public static ProgressProc m_displayProgressProc;
        /// <summary>
        /// Created once in the constructor and only hidden on CloseDataFile, never closed, so it
        /// survives from one data file to the next.
        /// </summary>
        public Filtration.FiltrationForm m_filtrationForm;

        /// <summary>
        /// Called once, from the constructor; the native library then calls DisplayProgress during
        /// long calculations.
        /// </summary>
        [DllImport("EvneNoLib.dll", EntryPoint = "SetProgressProc", CallingConvention = CallingConvention.Cdecl)]
        private static extern void SetProgressProc(ProgressProc proc);

        /// <summary>
        /// Each handle from NewScalogram or NewSpectrogram belongs to exactly one view window and
        /// is freed by that window's FormClosed handler.
        /// </summary>
        [DllImport("EvneNoLib.dll", EntryPoint = "NewScalogram", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr NewScalogram(IntPtr dataFile);

        [DllImport("EvneNoLib.dll", EntryPoint = "DeleteScalogram", CallingConvention = CallingConvention.Cdecl)]
        private static extern void DeleteScalogram(IntPtr scalogram);

        [DllImport("EvneNoLib.dll", EntryPoint = "NewSpectrogram", CallingConvention = CallingConvention.Cdecl)]
        private static extern IntPtr NewSpectrogram(IntPtr dataFile);

        [DllImport("EvneNoLib.dll", EntryPoint = "DeleteSpectrogram", CallingConvention = CallingConvention.Cdecl)]
        private static extern void DeleteSpectrogram(IntPtr spectrogram);

        /// <summary>
        /// Открытый файл данных, его заголовок, список каналов и панель каналов
        /// </summary>
        private IntPtr m_dataFile;
        /// <summary>
        /// npoints from this header sizes every color plot and gives the full-record range for
        /// speed and direction.
        /// </summary>
        private DataFileHeader m_header;
        /// <summary>
        /// Null while no file is open; the menu items that use it are disabled then by UpdateMenu.
        /// </summary>
        private ChannelList m_channelList;
        private ChannelsForm m_channelsForm;

        /// <summary>
        /// Окна представлений и их настройки; индекс — (int)ContentType, от Source до SpeedDirection
        /// </summary>
        private ViewForm[] m_viewForms = new ViewForm[5];
        /// <summary>
        /// GetViewForm indexes this with (int)ContentType, so the order built in the constructor
        /// must follow the ContentType values from Source to SpeedDirection.
        /// </summary>
        private ViewSettings[] m_viewSettings;

        /// <summary>
        /// Общая ширина области графика всех окон
        /// </summary>
        private int m_plotWidth;
        /// <summary>
        /// Re-entry guard for View_WidthChanged: if setting PlotWidth on another window raises
        /// WidthChanged, the handler returns at once instead of broadcasting again.
        /// </summary>
        private bool m_widthChanging;

        private MenuStrip menuStrip1;
        private ToolStripMenuItem tsmiFile;
        private ToolStripMenuItem tsmiOpen;
        private ToolStripMenuItem tsmiClose;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem tsmiExit;
        private ToolStripMenuItem tsmiView;
        private ToolStripMenuItem tsmiChannels;
        private ToolStripMenuItem tsmiSpeedDirection;
        private ToolStripMenuItem tsmiRose;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripMenuItem tsmiSettings;
        private ToolStripMenuItem tsmiWindow;
        private StatusStrip statusStrip1;
        private ToolStripProgressBar tspbProgress;
        private OpenFileDialog openFileDialog1;

        /// <summary>
        /// Settings are loaded before any view exists, so the first window of each type starts from
        /// the saved settings. UpdateMenu runs last and, with no file open yet, disables the
        /// file-dependent items.
        /// </summary>
        public MainForm()
        {
            InitializeComponent();
            m_viewSettings = new ViewSettings[] { new ViewSettings(), new SpectrumViewSettings(),
                new CorrelationViewSettings(), new CrossSpectrumViewSettings(), new SpeedDirectionSettings() };
            foreach (ViewSettings vs in m_viewSettings)
                vs.LoadSettings();

            m_displayProgressProc = new ProgressProc(DisplayProgress);
            SetProgressProc(m_displayProgressProc);

            m_filtrationForm = new Filtration.FiltrationForm();
            m_filtrationForm.MdiParent = this;
            UpdateMenu();
        }

        /// <summary>
        /// The UI thread is busy inside the native call at this point, so Update forces the status
        /// strip to repaint immediately. The percent must fit the bar's range (0 to 100 by
        /// default), or setting Value throws.
        /// </summary>
        private int DisplayProgress(int percent)
        {
            tspbProgress.Value = percent;
            statusStrip1.Update();
            return 0;
        }

        #region Файл данных

        /// <summary>
        /// Открывает файл данных вместо открытого; файл не того вида не открывается
        /// </summary>
        public bool OpenDataFile(string fileName)
        {
            // The current file is closed only after the new file's header loads, so a file
            // rejected by LoadFileHeader leaves the open file untouched.
            DataFileHeader header = new DataFileHeader();
            IntPtr dataFile = IntPtr.Zero;
            if (DataFile.LoadFileHeader(fileName, ref header) == 0)
            {
                CloseDataFile();
                // If the header loaded but opening fails, the old file is already closed at this
                // point and stays closed.
                dataFile = DataFile.OpenDataFile(fileName, fileName, ref header);
            }
            // A zero handle covers both failures, a bad header or a failed open.
            if (dataFile == IntPtr.Zero)
            {
                MessageBox.Show(this, "Файл \"" + fileName + "\" не является файлом данных.", Text,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }

            m_dataFile = dataFile;
            m_header = header;
            // These static members hold the file name and list of the file opened last;
            // CloseDataFile resets Current to null.
            ChannelList.m_fileName = fileName;
            m_channelList = new ChannelList(dataFile, header);
            ChannelList.Current = m_channelList;
            string[] names = header.GetChannelNames();
            // Channel ids equal their index in the header, 0 to nchan - 1, which is what GetById
            // looks up later.
            for (int i = 0; i < header.nchan; i++)
                m_channelList.Add(new Channel(names[i], i, m_channelList));

            // The panel height fills the client area below the menu and above the status strip,
            // less 4 px; for example, an 800 px client area with a 24 px menu and a 22 px status
            // strip gives 750.
            m_channelsForm = new ChannelsForm(m_channelList, ClientSize.Height - menuStrip1.Height - statusStrip1.Height - 4);
            m_channelsForm.MdiParent = this;
            m_channelsForm.Location = new Point(0, 0);
            // Only the panels that exist now are hooked here; panels for channels added later are
            // hooked in m_channelList_ChannelAdded.
            for (int i = 0; i < m_channelsForm.Count; i++)
                m_channelsForm[i].Command += new CommandEventHandler(Command);
            // Панельки добавленных позже каналов создает ChannelsForm, он подписан раньше
            m_channelList.ChannelAdded += new ChannelList.ChannelAddedEH(m_channelList_ChannelAdded);
            m_channelsForm.Show();

            Text = "EvneNo - " + Path.GetFileName(fileName);
            UpdateMenu();
            return true;
        }

        /// <summary>
        /// Закрывает окна открытого файла и сам файл
        /// </summary>
        public void CloseDataFile()
        {
            // Returns early when no file is open, so OpenDataFile and FormClosing can call it
            // without checking.
            if (m_dataFile == IntPtr.Zero)
                return;
            // The filtration window is hidden rather than closed, so the loop below skips it along
            // with the channel panel.
            m_filtrationForm.Hide();
            // Окна представлений закрываются до панели каналов: закрытие освобождает каналы, и их панельки перерисовываются
            foreach (Form form in MdiChildren)
            {
                if (form != m_channelsForm && form != m_filtrationForm)
                    form.Close();
            }
            // By this point every view window has closed and its FormClosed handler has run, which
            // frees its native scalogram or spectrogram and clears its m_viewForms slot, before
            // the data file itself is closed.
            m_channelsForm.Dispose();
            DataFile.CloseDataFile(m_dataFile);
            m_dataFile = IntPtr.Zero;
            m_channelList = null;
            m_channelsForm = null;
            ChannelList.Current = null;
            Text = "EvneNo";
            UpdateMenu();
        }

        /// <summary>
        /// Hooks the Command event of the panel for a channel added after the file was opened, so
        /// that panel's requests also reach Command.
        /// </summary>
        void m_channelList_ChannelAdded(ChannelList list, Channel channel)
        {
            m_channelsForm.GetById(channel.id).Command += new CommandEventHandler(Command);
        }

        /// <summary>
        /// These items are enabled only with an open file because their handlers dereference
        /// m_channelsForm, m_channelList and m_header.
        /// </summary>
        private void UpdateMenu()
        {
            bool open = m_dataFile != IntPtr.Zero;
            tsmiClose.Enabled = tsmiChannels.Enabled = tsmiSpeedDirection.Enabled = tsmiRose.Enabled = open;
        }

        #endregion

        #region Команды каналов и представлений

        /// <summary>
        /// Открывает представление, заказанное панелькой канала или окном представления
        /// </summary>
        private void Command(object sender, CommandArguments args)
        {
            // Both channel ids come from the panel or view that raised the event; the id is looked
            // up in the list of the currently open file.
            Channel channel = m_channelList.GetById(args.ChannelId);
            switch (args.Type)
            {
                // Source and Spectrum views of several channels accumulate in one shared window
                // per type.
                case ContentType.Source:
                case ContentType.Spectrum:
                    GetViewForm(args.Type).AddView(channel);
                    break;
                // Correlation and cross spectrum take a pair of channels, the second one given by
                // CorrChannelId.
                case ContentType.Correlation:
                case ContentType.CrossSpectrum:
                    GetViewForm(args.Type).AddView(channel, m_channelList.GetById(args.CorrChannelId));
                    break;
                // Every spectrogram request opens a new window with its own native object; the
                // lambda captures this local handle, so each window frees only its own.
                case ContentType.Spectrogram:
                    {
                        IntPtr spectrogram = NewSpectrogram(m_dataFile);
                        var view = new SpectrogramView(spectrogram, m_dataFile, channel, m_header.npoints, new SpectrogramParam());
                        view.FormClosed += delegate { DeleteSpectrogram(spectrogram); };
                        ShowColorPlot(view);
                    }
                    break;
                // Wavelet and XWT both use a scalogram. Only the single-channel wavelet view is
                // linked to the filtration window's wavelet control.
                case ContentType.Wavelet:
                case ContentType.XWT:
                    {
                        IntPtr scalogram = NewScalogram(m_dataFile);
                        WaveletView view;
                        if (args.Type == ContentType.Wavelet)
                        {
                            view = new WaveletView(scalogram, m_dataFile, channel, m_header.npoints, new WaveletParam());
                            view.SetFiltrationControl(m_filtrationForm.WaveletControl);
                        }
                        else
                        {
                            view = new WaveletView(scalogram, m_dataFile, channel, m_channelList.GetById(args.CorrChannelId),
                                m_header.npoints, new XwtParam());
                        }
                        view.FormClosed += delegate { DeleteScalogram(scalogram); };
                        ShowColorPlot(view);
                    }
                    break;
                case ContentType.Statistics:
                    ShowChild(new ChannelStatisticsForm(channel));
                    break;
                case ContentType.WaveStatistics:
                    ShowChild(new WaveStatisticsForm(channel));
                    break;
                // No new window here: the channel is handed to the persistent filtration window.
                // Content types not listed in this switch are ignored.
                case ContentType.Filtration:
                    m_filtrationForm.SetChannel(channel);
                    break;
            }
        }

        /// <summary>
        /// Окно представления данного вида: открытое или новое
        /// </summary>
        private ViewForm GetViewForm(ContentType type)
        {
            // Only the five types from Source to SpeedDirection reach this method, matching the
            // five slots of m_viewForms and m_viewSettings.
            ViewForm form = m_viewForms[(int)type];
            if (form == null)
            {
                form = new ViewForm(type, m_header, m_channelList, m_dataFile, m_viewSettings[(int)type]);
                // Ширина хранится до первого графика, он ее и применяет
                form.PlotWidth = m_plotWidth;
                if (type == ContentType.SpeedDirection)
                    form.Text = "Скорость и направление";
                form.Command += new CommandEventHandler(Command);
                form.WidthChanged += new EventHandler(View_WidthChanged);
                // Настройки, измененные в окне, берет следующее окно этого вида
                form.FormClosed += delegate { m_viewForms[(int)type] = null; m_viewSettings[(int)type] = form.Settings; };
                // The slot is filled before the window is shown, so a Command raised from it finds
                // the same window instead of creating a second one.
                m_viewForms[(int)type] = form;
                ShowChild(form);
            }
            // Brings a window that already exists to the front before a view is added to it.
            form.Activate();
            return form;
        }

        /// <summary>
        /// The shared width is set before the window is shown, and Initialized is set only after
        /// ShowChild has shown it.
        /// </summary>
        private void ShowColorPlot(BaseCPView view)
        {
            view.PlotWidth = m_plotWidth;
            view.WidthChanged += new EventHandler(View_WidthChanged);
            ShowChild(view);
            view.Initialized = true;
        }

        /// <summary>
        /// Окна располагаются каскадом справа от панели каналов
        /// </summary>
        private void ShowChild(Form form)
        {
            // The offset steps by 24 px for each child counted before this one, wrapping after
            // ten. For example, with 12 children n is 2, so the window opens at (panel width + 48,
            // 48).
            int n = MdiChildren.Length % 10;
            form.MdiParent = this;
            form.StartPosition = FormStartPosition.Manual;
            form.Location = new Point(m_channelsForm.Width + 24 * n, 24 * n);
            form.Show();
        }

        /// <summary>
        /// Ширина графика, измененная пользователем в одном окне, переносится на все окна
        /// </summary>
        private void View_WidthChanged(object sender, EventArgs e)
        {
            // The sender must be a ViewForm or a BaseCPView; the cast below handles only those
            // two.
            if (m_widthChanging)
                return;
            m_widthChanging = true;
            m_plotWidth = sender is ViewForm ? ((ViewForm)sender).PlotWidth : ((BaseCPView)sender).PlotWidth;
            foreach (Form form in MdiChildren)
            {
                // The sender already has the new width, so it is skipped.
                if (form == sender)
                    continue;
                if (form is ViewForm)
                    ((ViewForm)form).PlotWidth = m_plotWidth;
                else if (form is BaseCPView)
                    ((BaseCPView)form).PlotWidth = m_plotWidth;
            }
            m_widthChanging = false;
        }

        #endregion

        #region Меню

        private void tsmiOpen_Click(object sender, EventArgs e)
        {
            if (openFileDialog1.ShowDialog(this) == DialogResult.OK)
                OpenDataFile(openFileDialog1.FileName);
        }

        private void tsmiClose_Click(object sender, EventArgs e)
        {
            CloseDataFile();
        }

        private void tsmiExit_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void tsmiChannels_Click(object sender, EventArgs e)
        {
            m_channelsForm.Show();
            m_channelsForm.Activate();
        }

        /// <summary>
        /// График скорости и направления или роза для выбранной пары каналов
        /// </summary>
        private void tsmiSpeedDirection_Click(object sender, EventArgs e)
        {
            // Both the speed-and-direction item and the rose item use this handler and are told
            // apart by sender.
            using (var dlg = new SpeedDirectionForm(m_channelList))
            {
                if (dlg.ShowDialog(this) != DialogResult.OK)
                    return;
                // Без выделенного фрагмента берется вся запись
                if (m_channelList.Left == m_channelList.Right)
                    m_channelList.ChangeRange(0, m_header.npoints - 1);
                // With 1000 points and Left equal to Right, the range above becomes 0 to 999.
                var settings = (SpeedDirectionSettings)m_viewSettings[(int)ContentType.SpeedDirection];
                // A rose always opens a new window, while speed and direction go into the shared
                // SpeedDirection view window.
                if (sender == tsmiRose)
                    ShowChild(new RoseForm(dlg.Direction, dlg.Speed, settings));
                else
                    GetViewForm(ContentType.SpeedDirection).AddView(dlg.Speed, dlg.Direction);
            }
        }

        /// <summary>
        /// Общие настройки: правится копия, при изменении она переносится в текущие, сохраняется, и окна перерисовываются
        /// </summary>
        private void tsmiSettings_Click(object sender, EventArgs e)
        {
            // The dialog edits a clone, so a Cancel, including colors already picked in the
            // dialog, leaves Current untouched. An OK with no change (CompareTo returns 0) also
            // returns without saving.
            var gs = (MainSettings)MainSettings.Current.Clone();
            using (var dlg = new MainSettingsForm(gs))
            {
                if (dlg.ShowDialog(this) != DialogResult.OK || gs.CompareTo(MainSettings.Current) == 0)
                    return;
            }
            // The order matters: Current is updated first, then saved, then listeners are
            // notified, and only ViewForm windows are redrawn here explicitly.
            gs.CopyTo(MainSettings.Current);
            MainSettings.Current.SaveSettings();
            MainSettings.Current.InvokeSettingsChanged();
            foreach (Form form in MdiChildren)
            {
                if (form is ViewForm)
                    ((ViewForm)form).Redraw();
            }
        }

        /// <summary>
        /// Файл закрывается до закрытия дочерних окон: окна представлений должны закрыться раньше панели каналов
        /// </summary>
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            CloseDataFile();
        }

        #endregion

        /// <summary>
        /// The rose item shares the speed-and-direction click handler. MdiWindowListItem makes the
        /// Window menu list the open MDI children.
        /// </summary>
        private void InitializeComponent()
        {
            this.menuStrip1 = new MenuStrip();
            this.tsmiFile = new ToolStripMenuItem();
            this.tsmiOpen = new ToolStripMenuItem();
            this.tsmiClose = new ToolStripMenuItem();
            this.toolStripSeparator1 = new ToolStripSeparator();
            this.tsmiExit = new ToolStripMenuItem();
            this.tsmiView = new ToolStripMenuItem();
            this.tsmiChannels = new ToolStripMenuItem();
            this.tsmiSpeedDirection = new ToolStripMenuItem();
            this.tsmiRose = new ToolStripMenuItem();
            this.toolStripSeparator2 = new ToolStripSeparator();
            this.tsmiSettings = new ToolStripMenuItem();
            this.tsmiWindow = new ToolStripMenuItem();
            this.statusStrip1 = new StatusStrip();
            this.tspbProgress = new ToolStripProgressBar();
            this.openFileDialog1 = new OpenFileDialog();
            this.menuStrip1.SuspendLayout();
            this.statusStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new ToolStripItem[] { this.tsmiFile, this.tsmiView, this.tsmiWindow });
            this.menuStrip1.MdiWindowListItem = this.tsmiWindow;
            this.menuStrip1.Name = "menuStrip1";
            // 
            // tsmiFile
            // 
            this.tsmiFile.DropDownItems.AddRange(new ToolStripItem[] { this.tsmiOpen, this.tsmiClose, this.toolStripSeparator1, this.tsmiExit });
            this.tsmiFile.Name = "tsmiFile";
            this.tsmiFile.Text = "Файл";
            // 
            // tsmiOpen
            // 
            this.tsmiOpen.Name = "tsmiOpen";
            this.tsmiOpen.ShortcutKeys = Keys.Control | Keys.O;
            this.tsmiOpen.Text = "Открыть...";
            this.tsmiOpen.Click += new EventHandler(this.tsmiOpen_Click);
            // 
            // tsmiClose
            // 
            this.tsmiClose.Name = "tsmiClose";
            this.tsmiClose.Text = "Закрыть";
            this.tsmiClose.Click += new EventHandler(this.tsmiClose_Click);
            // 
            // tsmiExit
            // 
            this.tsmiExit.Name = "tsmiExit";
            this.tsmiExit.Text = "Выход";
            this.tsmiExit.Click += new EventHandler(this.tsmiExit_Click);
            // 
            // tsmiView
            // 
            this.tsmiView.DropDownItems.AddRange(new ToolStripItem[] { this.tsmiChannels, this.tsmiSpeedDirection, this.tsmiRose, this.toolStripSeparator2, this.tsmiSettings });
            this.tsmiView.Name = "tsmiView";
            this.tsmiView.Text = "Вид";
            // 
            // tsmiChannels
            // 
            this.tsmiChannels.Name = "tsmiChannels";
            this.tsmiChannels.Text = "Каналы";
            this.tsmiChannels.Click += new EventHandler(this.tsmiChannels_Click);
            // 
            // tsmiSpeedDirection
            // 
            this.tsmiSpeedDirection.Name = "tsmiSpeedDirection";
            this.tsmiSpeedDirection.Text = "Скорость и направление...";
            this.tsmiSpeedDirection.Click += new EventHandler(this.tsmiSpeedDirection_Click);
            // 
            // tsmiRose
            // 
            this.tsmiRose.Name = "tsmiRose";
            this.tsmiRose.Text = "Роза...";
            this.tsmiRose.Click += new EventHandler(this.tsmiSpeedDirection_Click);
            // 
            // tsmiSettings
            // 
            this.tsmiSettings.Name = "tsmiSettings";
            this.tsmiSettings.Text = "Настройки...";
            this.tsmiSettings.Click += new EventHandler(this.tsmiSettings_Click);
            // 
            // tsmiWindow
            // 
            this.tsmiWindow.Name = "tsmiWindow";
            this.tsmiWindow.Text = "Окно";
            // 
            // statusStrip1
            // 
            this.statusStrip1.Items.AddRange(new ToolStripItem[] { this.tspbProgress });
            this.statusStrip1.Name = "statusStrip1";
            // 
            // tspbProgress
            // 
            this.tspbProgress.Name = "tspbProgress";
            this.tspbProgress.Size = new Size(200, 16);
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.Title = "Открыть файл данных";
            // 
            // MainForm
            // 
            this.ClientSize = new Size(1280, 800);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.menuStrip1);
            this.IsMdiContainer = true;
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "MainForm";
            this.Text = "EvneNo";
            this.WindowState = FormWindowState.Maximized;
            this.FormClosing += new FormClosingEventHandler(this.MainForm_FormClosing);
            this.menuStrip1.ResumeLayout(false);
            this.statusStrip1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}

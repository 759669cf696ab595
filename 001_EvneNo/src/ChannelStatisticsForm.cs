using System;
using System.Drawing;
using System.Windows.Forms;

namespace EvneNo
{
  /// <summary>
  /// Окно статистик 1-го порядка канала
  /// </summary>
  public partial class ChannelStatisticsForm : Form
  {
    /// <summary>
    /// Вычислитель статистик канала
    /// </summary>
    public ChannelStatistics channelStat;

    /// <summary>
    /// Последние вычисленные статистики
    /// </summary>
    private Statistics stats;

    /// <summary>
    /// Графический контекст буфера гистограммы
    /// </summary>
    private Graphics histGraphics;

    /// <summary>
    /// Буфер гистограммы
    /// </summary>
    private Bitmap histBitmap;

    /// <summary>
    /// Конструктор
    /// </summary>
    /// <param name="channel"></param>
    public ChannelStatisticsForm(Channel channel)
    {
      // The calculator is created before InitializeComponent. The designer sets
      // cbSelectedInterval.Checked from settings and can raise CheckedChanged, which ends in
      // UpdateData using channelStat.
      channelStat = new ChannelStatistics(channel);
      InitializeComponent();
      // The minimum size keeps the histogram panel large enough for PlotGraph's minimum histogram
      // size, with the rest of the form's chrome added on.
      int minWidth = Width - panelHist.Width + PlotGraph.MinHistogramWidth(Statistics.HistogramLength);
      int minHeight = Height - panelHist.Height + PlotGraph.MinHistogramHeight();
      MinimumSize = new Size(minWidth, minHeight);
      Text = "Статистики 1-го порядка " + channel.Name;
    }

    private void ChannelStatisticsForm_Load(object sender, EventArgs e)
    {
      // The bitmap buffer must exist before ToggleSelectedInterval, because it calls
      // DrawHistogram.
      InitBuffer();
      ToggleSelectedInterval();
    }

    /// <summary>
    /// Вывод значений статистик в текстовые поля
    /// </summary>
    private void SetText()
    {
      // The StatisticsCount main statistics and KCount k-statistics are shown. Statistics must
      // hold at least that many entries.
      int count = Statistics.StatisticsCount;
      string[] lines = new string[count];
      for (int i = 0; i < count; i++)
      {
        lines[i] = string.Concat(stats.statNames[i], NeatValue.Round(stats.stats[i], 3), stats.statUnits[i]);
      }
      tbStats.Lines = lines;

      count = Statistics.KCount;
      lines = new string[count];
      for (int i = 0; i < count; i++)
      {
        lines[i] = string.Concat(stats.KStatName(i), NeatValue.Round(stats.kstats[i], 3));
      }
      tbKStats.Lines = lines;
    }

    /// <summary>
    /// Отрисовка гистограммы
    /// </summary>
    private void DrawHistogram()
    {
      NeatScale scale = new NeatScale();
      scale.Create(stats.Min, stats.Max, false);
      // The histogram is drawn into the bitmap first and then copied to the panel in one call,
      // which avoids flicker.
      PlotGraph.DrawHistogram(stats.Histogram, histGraphics, new Rectangle(0, 0, panelHist.Width, panelHist.Height), scale, Font);
      using (Graphics g = panelHist.CreateGraphics())
      {
        g.DrawImageUnscaled(histBitmap, new Point(0, 0));
      }
    }

    /// <summary>
    /// Создание буфера для гистограммы
    /// </summary>
    private void InitBuffer()
    {
      if (histBitmap != null)
        histBitmap.Dispose();
      if (histGraphics != null)
        histGraphics.Dispose();
      // The buffer takes the panel's current size. Resize rebuilds it so the histogram is not
      // cropped or stretched.
      histBitmap = new Bitmap(panelHist.Width, panelHist.Height);
      histGraphics = Graphics.FromImage(histBitmap);
    }

    private void ChannelStatisticsForm_Resize(object sender, EventArgs e)
    {
      // A minimized form leaves the panel no area, and a bitmap cannot have one; the old buffer
      // is kept until the form is restored.
      if (panelHist.Width == 0 || panelHist.Height == 0)
        return;
      InitBuffer();
      // Under Mono the form is scaled, and so resized, inside InitializeComponent, before Load has
      // calculated anything.
      if (stats != null)
        DrawHistogram();
    }

    private void panelHist_Paint(object sender, PaintEventArgs e)
    {
      using (Graphics g = panelHist.CreateGraphics())
      {
        g.DrawImageUnscaled(histBitmap, new Point(0, 0));
      }
    }

    /// <summary>
    /// Переключение режима расчета по выбранному фрагменту
    /// </summary>
    private void ToggleSelectedInterval()
    {
      // Only in selected-range mode does the form subscribe to range changes, so the statistics
      // follow the selection. Unsubscribing with a new delegate works because delegates compare by
      // target and method.
      if (cbSelectedInterval.Checked)
        ChannelList.Current.RangeChanged += new ChannelList.RangeChangedEventHandler(RangeChanged);
      else
        ChannelList.Current.RangeChanged -= new ChannelList.RangeChangedEventHandler(RangeChanged);
      UpdateData();
    }

    private void RangeChanged(object sender, int left, int right, int prevLeft, int prevRight)
    {
      UpdateData();
    }

    private void cbSelectedInterval_CheckedChanged(object sender, EventArgs e)
    {
      ToggleSelectedInterval();
    }

    protected override void OnFormClosed(FormClosedEventArgs e)
    {
      // The channel list outlives the form, so a form that follows the selection leaves its event.
      ChannelList.Current.RangeChanged -= new ChannelList.RangeChangedEventHandler(RangeChanged);
      base.OnFormClosed(e);
    }

    /// <summary>
    /// Пересчет статистик и обновление отображения
    /// </summary>
    private void UpdateData()
    {
      stats = channelStat.Calculate(cbSelectedInterval.Checked);
      SetText();
      DrawHistogram();
    }
  }
}

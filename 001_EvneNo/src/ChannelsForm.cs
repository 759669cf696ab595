using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace EvneNo
{
  /// <summary>
  /// Панель со списком каналов
  /// </summary>
  public partial class ChannelsForm : Form
  {
    /// <summary>
    /// Список панелек с каналами
    /// </summary>
    private List<ChannelControl> m_channelControls;

    /// <summary>
    /// Список
    /// </summary>
    private ChannelList m_channelList;

    /// <summary>
    /// Высота панельки с каналом по умолчанию
    /// </summary>
    private const int CHANNEL_HEIGHT = 70;

    /// <summary>
    /// Минимально допустимая высота панельки с каналом
    /// </summary>
    private const int MIN_CHANNEL_HEIGHT = 40;

    /// <summary>
    /// Реальная высота панельки с каналом
    /// </summary>
    private int m_chanHeight;

    /// <summary>
    /// Конструктор
    /// </summary>
    /// <param name="cl"></param>
    /// <param name="maxHeight"></param>
    public ChannelsForm(ChannelList cl, int maxHeight)
    {
      InitializeComponent();
      m_channelList = cl;
      m_channelControls = new List<ChannelControl>();
      m_channelList.ChannelAdded += new ChannelList.ChannelAddedEH(m_channelList_ChannelAdded);
      m_channelList.ChannelRemoving += new ChannelList.ChannelRemovingEventHandler(m_channelList_ChannelRemoving);

      // вычисление реальной высоты панельки с каналом

      m_chanHeight = CHANNEL_HEIGHT;
      // Subtracts the frame and caption height so maxHeight becomes the client area available to
      // the channel panels.
      maxHeight -= this.Height - this.ClientRectangle.Height;
      // Sizing uses the header channel count, while the loops below use m_channelList.Count. Added
      // channels do not take part in the initial height.
      int n = ChannelList.m_header.nchan;
      int clientHeight = CHANNEL_HEIGHT * n;

      if (clientHeight > maxHeight)
      {
        // When all channels at the default height would not fit, each panel shares the limit
        // evenly. For example, a limit of 500 with 8 channels gives 62 per panel, 496 in total.
        m_chanHeight = maxHeight / n;
        clientHeight = m_chanHeight * n;
      }

      // Below the minimum height the panels stay at 40 and the client area is capped at maxHeight.
      // The panel then scrolls, because panel1 has AutoScroll.
      if (m_chanHeight < MIN_CHANNEL_HEIGHT)
      {
        m_chanHeight = MIN_CHANNEL_HEIGHT;
        clientHeight = maxHeight;
      }

      SetClientSizeCore(ClientRectangle.Width, clientHeight);

      for (int i = 0; i < m_channelList.Count; i++)
      {
        AddNewControl();
      }

      // All panels are created before any is bound to a channel, so the index of m_channelControls
      // matches the index of m_channelList.
      for (int i = 0; i < m_channelList.Count; i++)
      {
        m_channelControls[i].SetChannel(m_channelList[i]);
      }

    }

    /// <summary>
    /// удаление канала
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="c"></param>
    void m_channelList_ChannelRemoving(object sender, Channel c)
    {
      RemoveChannel(c.id);
    }

    /// <summary>
    /// Слушатель события "добавлен канал"
    /// </summary>
    /// <param name="channel"></param>
    void m_channelList_ChannelAdded(ChannelList list, Channel channel)
    {
      AddNewControl();
      // The window grows by one panel height for each added channel, to match the growth from
      // AddNewControl.
      Height += m_chanHeight;
      // The new control was appended last, so it takes the channel that was just added.
      int i = m_channelControls.Count-1;
      m_channelControls[i].SetChannel(channel);
    }

    /// <summary>
    /// Добавление панельки с каналом
    /// </summary>
    private void AddNewControl()
    {
      ChannelControl c = new ChannelControl(this);
      c.Dock = System.Windows.Forms.DockStyle.Top;
      c.Width = ClientRectangle.Width;
      c.Height = m_chanHeight;
      panel1.Controls.Add(c);
      // Index 0 with DockStyle.Top puts the newest panel at the bottom of the stack, so the
      // on-screen order follows the list order.
      panel1.Controls.SetChildIndex(c, 0);
      m_channelControls.Add(c);
    }

    /// <summary>
    /// Удаление панельки с каналом
    /// </summary>
    /// <param name="chc"></param>
    private void RemoveControl(ChannelControl chc)
    {
    }

    /// <summary>
    /// Количество каналов
    /// </summary>
    public int Count
    {
      get
      {
        return m_channelControls.Count;
      }
    }

    /// <summary>
    /// Свойство доступа к панелькам каналов
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    public ChannelControl this[int index]
    {
      get
      {
        return m_channelControls[index];
      }
    }

    /// <summary>
    /// Получение панельки с каналом по номеру канала
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public ChannelControl GetById(int id)
    {
      // GetNById gives the channel's position in the list. This works only while the controls stay
      // aligned with the channel list by index.
      int n = m_channelList.GetNById(id);
      if (n >= 0)
        return m_channelControls[n];
      return null;
    }

    private void ChannelsForm_FormClosing(object sender, FormClosingEventArgs e)
    {
      if (e.CloseReason == CloseReason.UserClosing)
      {
        // Closing by the user only hides the panel, so the same form and its controls can be shown
        // again.
        e.Cancel = true;
        Hide();

        // это для того, чтобы в событии FormClosing последующих форм
        // правильно отрабатывал сброс флага DesignMode
        System.Reflection.PropertyInfo pi = typeof(Form).GetProperty("CloseReason", 
          System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
        // CloseReason is reset through reflection because Form gives it no public setter. Mono's
        // Form has no such property: it hands each close its own reason.
        pi?.SetValue(this, CloseReason.None, null);
      }
    }

    private void ChannelsForm_KeyPress(object sender, KeyPressEventArgs e)
    {
      // Key presses go only to panels that currently have a selection.
      foreach (var ch in m_channelControls)
        if (!ch.NoSelection)
          ch.OnKeyPress(e.KeyChar);
    }

    private void RemoveChannel(int id)
    {
      for (int i = 0; i < m_channelControls.Count; i++)
        if (m_channelControls[i].ThisChannel.id == id)
        {
          m_channelControls[i].Dispose();
          m_channelControls.RemoveAt(i);
          break;
        }
    }

    /// <summary>
    /// Скрытие каналов
    /// </summary>
    /// <param name="ids"></param>
    public void HideChannels(int[] ids)
    {
      int n=0;
      for (int i = 0; i < ids.Length; i++)
      {
        ChannelControl cc = GetById(ids[i]);
        if (cc != null)
        {
          // Only panels that were visible are counted, so hiding a hidden channel twice does not
          // shrink the window twice.
          if (cc.Visible)
            n++;
          cc.Visible = false;
        }
      }
      this.Height -= m_chanHeight * n;
      for (int i = 0; i < ids.Length; i++)
      {
        Channel ch = m_channelList.GetById(ids[i]);
        // Ids below the header channel count are file channels, which are only marked hidden. Ids
        // at or above it are added channels, which are removed from the list. Removal raises
        // ChannelRemoving, which disposes the panel.
        if (ch.id < ChannelList.m_header.nchan)
          ch.Hidden = true;
        else
          m_channelList.Remove(ch);
      }
    }

    /// <summary>
    /// Отображение каналов
    /// </summary>
    /// <param name="ids"></param>
    public void ShowChannels(int[] ids)
    {
      int n = 0;
      for (int i = 0; i < ids.Length; i++)
      {
        ChannelControl cc = GetById(ids[i]);
        if (cc != null)
        {
          // Only panels that were hidden add height, which keeps the window size consistent when
          // an id is already shown.
          if (!cc.Visible)
            n++;
          cc.Visible = true;
          cc.ThisChannel.Hidden = false;
        }
      }
      this.Height += m_chanHeight * n;
    }

    private void ChannelsForm_Load(object sender, EventArgs e)
    {

    }
  }
}

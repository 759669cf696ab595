/*
 * Edits the MainSettings instance passed in. The constructor fills the controls from it, each
 * color button writes its color into it as soon as one is picked, the defaults button resets the
 * graphic values and redisplays them, and OK copies the remaining combo and numeric values back.
 * Changes to colors and defaults are therefore already written when Cancel is pressed, so a caller
 * that wants Cancel to discard them passes a copy. Combo box indices are cast straight to the
 * settings enums, so item order must match the enum values.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace EvneNo
{
    /// <summary>
    /// Общие настройки: аргумент, отображение времени, часовые пояса, точность, цвета и толщина линий.
    /// Правит переданный экземпляр; цвета меняются сразу, остальное — по OK.
    /// </summary>
    public class MainSettingsForm : Form
    {
        private MainSettings m_settings;
        /// <summary>
        /// Ten buttons: 0 to 3 are background, axis and the two grid colors; 4 to 9 are graph
        /// colors 0 to 5. ShowGraphics and ColorButton_Click rely on this order.
        /// </summary>
        private Button[] m_colorButtons;

        private Label label1;
        private ComboBox cbArgument;
        private Label label2;
        private ComboBox cbTimeDisplay;
        private Label label3;
        private ComboBox cbFileZoneOption;
        private ComboBox cbFileZone;
        private Label label4;
        private ComboBox cbShowZoneOption;
        private ComboBox cbShowZone;
        private Label label5;
        private ComboBox cbPrecision;
        private GroupBox groupBox1;
        private Label label6;
        private NumericUpDown nudWidth;
        private Button btnDefaults;
        private Button button1;
        private Button button2;

        public MainSettingsForm(MainSettings settings)
        {
            m_settings = settings;
            InitializeComponent();
            cbArgument.Items.AddRange(settings.DefaultArgumentList);
            cbArgument.Text = settings.ArgumentString;
            // The SelectedIndex casts assume each enum's values run 0, 1, 2… in the order of the
            // items; for example, "Заданный часовой пояс" is index 2 in cbFileZoneOption.
            cbTimeDisplay.SelectedIndex = (int)settings.m_timeDisplayType;
            cbFileZoneOption.SelectedIndex = (int)settings.m_fileTimeZoneOption;
            cbShowZoneOption.SelectedIndex = (int)settings.m_showTimeZoneOption;
            // Both zone lists get the same system TimeZoneInfo objects, so OK stores one of those
            // instances.
            foreach (TimeZoneInfo zone in TimeZoneInfo.GetSystemTimeZones())
            {
                cbFileZone.Items.Add(zone);
                cbShowZone.Items.Add(zone);
            }
            SelectZone(cbFileZone, settings.m_fileTimeZoneInfo);
            SelectZone(cbShowZone, settings.m_showTimeZoneInfo);
            ShowGraphics();
        }

        /// <summary>
        /// Matches by Id rather than by reference, since the stored zone may be a different
        /// instance. A zone with no matching Id is appended and selected, so it is kept on OK.
        /// </summary>
        private static void SelectZone(ComboBox cb, TimeZoneInfo zone)
        {
            foreach (TimeZoneInfo item in cb.Items)
            {
                if (item.Id == zone.Id)
                {
                    cb.SelectedItem = item;
                    return;
                }
            }
            cb.SelectedIndex = cb.Items.Add(zone);
        }

        /// <summary>
        /// Цвета, толщина и точность — то, что меняет GraphicDefaults
        /// </summary>
        private void ShowGraphics()
        {
            // The array order matches m_colorButtons, so element i goes to button i.
            Color[] colors = { m_settings.BackColor, m_settings.AxisColor, m_settings.AuxColor1, m_settings.AuxColor2,
                m_settings.GetGraphColor(0), m_settings.GetGraphColor(1), m_settings.GetGraphColor(2),
                m_settings.GetGraphColor(3), m_settings.GetGraphColor(4), m_settings.GetGraphColor(5) };
            for (int i = 0; i < colors.Length; i++)
                m_colorButtons[i].BackColor = colors[i];
            // nudWidth accepts 1 to 3, so a GraphWidth outside that range makes this assignment
            // throw.
            nudWidth.Value = (decimal)m_settings.GraphWidth;
            cbPrecision.SelectedIndex = (int)m_settings.m_precision;
        }

        private void ColorButton_Click(object sender, EventArgs e)
        {
            var button = (Button)sender;
            using (var dlg = new ColorDialog())
            {
                dlg.Color = button.BackColor;
                if (dlg.ShowDialog(this) != DialogResult.OK)
                    return;
                button.BackColor = dlg.Color;
            }
            // The button's position picks the setting; for example, button 7 sets graph color 7 -
            // 4 = 3. A cancelled color dialog returns earlier and changes nothing.
            int i = Array.IndexOf(m_colorButtons, button);
            if (i == 0)
                m_settings.BackColor = button.BackColor;
            else if (i == 1)
                m_settings.AxisColor = button.BackColor;
            else if (i == 2)
                m_settings.AuxColor1 = button.BackColor;
            else if (i == 3)
                m_settings.AuxColor2 = button.BackColor;
            else
                m_settings.SetGraphColor(i - 4, button.BackColor);
        }

        /// <summary>
        /// Writes the defaults into m_settings immediately, not on OK, and then redisplays them.
        /// </summary>
        private void btnDefaults_Click(object sender, EventArgs e)
        {
            m_settings.GraphicDefaults();
            ShowGraphics();
        }

        /// <summary>
        /// Runs before the dialog closes with OK through the button's DialogResult. cbArgument is
        /// free text (DropDown style), so any typed string is stored. Both zones are stored
        /// whatever zone option is chosen.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            m_settings.ArgumentString = cbArgument.Text;
            m_settings.m_timeDisplayType = (MainSettings.TimeDisplayTypes)cbTimeDisplay.SelectedIndex;
            m_settings.m_fileTimeZoneOption = (MainSettings.FileTimeZoneOptions)cbFileZoneOption.SelectedIndex;
            m_settings.m_showTimeZoneOption = (MainSettings.ShowTimeZoneOptions)cbShowZoneOption.SelectedIndex;
            m_settings.m_fileTimeZoneInfo = (TimeZoneInfo)cbFileZone.SelectedItem;
            m_settings.m_showTimeZoneInfo = (TimeZoneInfo)cbShowZone.SelectedItem;
            m_settings.m_precision = (MainSettings.FPPrecision)cbPrecision.SelectedIndex;
            m_settings.GraphWidth = (float)nudWidth.Value;
        }

        private static ComboBox NewComboBox(string name, int x, int y, int width, int tabIndex, params string[] items)
        {
            var cb = new ComboBox();
            // DropDownList restricts the choice to listed items; cbArgument is switched back to
            // DropDown after creation.
            cb.DropDownStyle = ComboBoxStyle.DropDownList;
            cb.Location = new Point(x, y);
            cb.Name = name;
            cb.Size = new Size(width, 21);
            cb.TabIndex = tabIndex;
            cb.Items.AddRange(items);
            return cb;
        }

        private static Label NewLabel(string text, int x, int y)
        {
            var label = new Label();
            label.AutoSize = true;
            label.Location = new Point(x, y);
            label.Text = text;
            return label;
        }

        /// <summary>
        /// Color controls form two columns of five: column i / 5, row i % 5. For example, i = 7
        /// gives x = 200 and y = 76, and the button sits 70 px to the right of its label.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = NewLabel("Аргумент", 12, 15);
            this.cbArgument = NewComboBox("cbArgument", 160, 12, 120, 0);
            this.cbArgument.DropDownStyle = ComboBoxStyle.DropDown;
            this.label2 = NewLabel("Отображение времени", 12, 42);
            this.cbTimeDisplay = NewComboBox("cbTimeDisplay", 160, 39, 230, 1,
                "Дата и время", "Часы:минуты:секунды", "Секунды");
            this.label3 = NewLabel("Время в файле", 12, 69);
            this.cbFileZoneOption = NewComboBox("cbFileZoneOption", 160, 66, 230, 2,
                "Всегда UTC", "Всегда местное", "Заданный часовой пояс", "По расширению файла");
            this.cbFileZone = NewComboBox("cbFileZone", 160, 93, 230, 3);
            this.label4 = NewLabel("Показывать время", 12, 123);
            this.cbShowZoneOption = NewComboBox("cbShowZoneOption", 160, 120, 230, 4,
                "Всегда UTC", "Всегда местное", "Заданный часовой пояс", "Как в файле");
            this.cbShowZone = NewComboBox("cbShowZone", 160, 147, 230, 5);
            this.label5 = NewLabel("Точность", 12, 177);
            this.cbPrecision = NewComboBox("cbPrecision", 160, 174, 120, 6, "Одинарная", "Двойная");
            this.groupBox1 = new GroupBox();
            this.label6 = NewLabel("Толщина линий", 10, 161);
            this.nudWidth = new NumericUpDown();
            this.btnDefaults = new Button();
            this.button1 = new Button();
            this.button2 = new Button();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            string[] colorNames = { "Фон", "Оси", "Сетка 1", "Сетка 2",
                "График 1", "График 2", "График 3", "График 4", "График 5", "График 6" };
            m_colorButtons = new Button[colorNames.Length];
            for (int i = 0; i < colorNames.Length; i++)
            {
                // Подпись слева, кнопка цвета справа; две колонки по пять
                int x = 10 + (i / 5) * 190, y = 22 + (i % 5) * 27;
                this.groupBox1.Controls.Add(NewLabel(colorNames[i], x, y + 4));
                var button = new Button();
                button.FlatStyle = FlatStyle.Popup;
                button.Location = new Point(x + 70, y);
                button.Name = "btnColor" + i;
                button.Size = new Size(60, 21);
                button.Click += new EventHandler(this.ColorButton_Click);
                m_colorButtons[i] = button;
                this.groupBox1.Controls.Add(button);
            }
            this.groupBox1.Controls.Add(this.label6);
            this.groupBox1.Controls.Add(this.nudWidth);
            this.groupBox1.Location = new Point(12, 204);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new Size(378, 190);
            this.groupBox1.TabIndex = 7;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Графики";
            // 
            // nudWidth
            // 
            this.nudWidth.Location = new Point(110, 157);
            this.nudWidth.Maximum = 3;
            this.nudWidth.Minimum = 1;
            this.nudWidth.Name = "nudWidth";
            this.nudWidth.Size = new Size(50, 20);
            // 
            // btnDefaults
            // 
            this.btnDefaults.FlatStyle = FlatStyle.Popup;
            this.btnDefaults.Location = new Point(12, 406);
            this.btnDefaults.Name = "btnDefaults";
            this.btnDefaults.Size = new Size(110, 23);
            this.btnDefaults.TabIndex = 8;
            this.btnDefaults.Text = "По умолчанию";
            this.btnDefaults.Click += new EventHandler(this.btnDefaults_Click);
            // 
            // button1
            // 
            this.button1.DialogResult = DialogResult.OK;
            this.button1.FlatStyle = FlatStyle.Popup;
            this.button1.Location = new Point(240, 406);
            this.button1.Name = "button1";
            this.button1.Size = new Size(72, 23);
            this.button1.TabIndex = 9;
            this.button1.Text = "OK";
            this.button1.Click += new EventHandler(this.button1_Click);
            // 
            // button2
            // 
            this.button2.DialogResult = DialogResult.Cancel;
            this.button2.FlatStyle = FlatStyle.Popup;
            this.button2.Location = new Point(318, 406);
            this.button2.Name = "button2";
            this.button2.Size = new Size(72, 23);
            this.button2.TabIndex = 10;
            this.button2.Text = "Отмена";
            // 
            // MainSettingsForm
            // 
            this.AcceptButton = this.button1;
            this.CancelButton = this.button2;
            this.ClientSize = new Size(402, 441);
            this.Controls.AddRange(new Control[] { this.label1, this.cbArgument, this.label2, this.cbTimeDisplay,
                this.label3, this.cbFileZoneOption, this.cbFileZone, this.label4, this.cbShowZoneOption, this.cbShowZone,
                this.label5, this.cbPrecision, this.groupBox1, this.btnDefaults, this.button1, this.button2 });
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MainSettingsForm";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Настройки";
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}

namespace EvneNo
{
    partial class ColorLegend
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // ColorLegend
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 14F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "ColorLegend";
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.ColorLegend_Paint);
            this.FontChanged += new System.EventHandler(this.ColorLegend_FontChanged);
            this.Resize += new System.EventHandler(this.ColorLegend_Resize);
            this.ResumeLayout(false);
        }
    }
}

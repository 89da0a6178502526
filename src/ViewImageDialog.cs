/*
 * A plain form holding one public PictureBox. The box is docked to fill the form and uses AutoSize
 * mode, so code outside the form can assign the image to show.
 */
namespace Keyfile_editor
{
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    public class ViewImageDialog : Form
    {
        private IContainer components;
        public PictureBox pictureBox1;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.pictureBox1 = new PictureBox();
            ((ISupportInitialize) this.pictureBox1).BeginInit();
            base.SuspendLayout();
            this.pictureBox1.Dock = DockStyle.Fill;
            this.pictureBox1.Location = new System.Drawing.Point(0, 0);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new Size(292, 266);
            this.pictureBox1.SizeMode = PictureBoxSizeMode.AutoSize;
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(292, 266);
            base.Controls.Add(this.pictureBox1);
            base.Name = "ViewImageDialog";
            this.Text = "View Image Dialog";
            ((ISupportInitialize) this.pictureBox1).EndInit();
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        public ViewImageDialog()
        {
            this.InitializeComponent();
        }
    }
}

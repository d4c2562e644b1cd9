using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Zalviria.Exa.DocScan.WinApp.Components
{
    partial class UCThumb
    {
        private IContainer components;
        private PictureBox pbThumbNail;
        private Button btnThumb;
        private Label lblImageNo;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(UCThumb));
            pbThumbNail = new PictureBox();
            btnThumb = new Button();
            lblImageNo = new Label();
            ((ISupportInitialize)pbThumbNail).BeginInit();
            SuspendLayout();
            // 
            // pbThumbNail
            // 
            pbThumbNail.Image = (Image)resources.GetObject("pbThumbNail.Image");
            pbThumbNail.Location = new Point(3, 3);
            pbThumbNail.Name = "pbThumbNail";
            pbThumbNail.Size = new Size(0, 0);
            pbThumbNail.TabIndex = 0;
            pbThumbNail.TabStop = false;
            // 
            // btnThumb
            // 
            btnThumb.FlatAppearance.BorderSize = 0;
            btnThumb.FlatAppearance.MouseDownBackColor = SystemColors.Control;
            btnThumb.FlatAppearance.MouseOverBackColor = SystemColors.Control;
            btnThumb.FlatStyle = FlatStyle.Flat;
            btnThumb.Location = new Point(2, 4);
            btnThumb.Name = "btnThumb";
            btnThumb.Size = new Size(100, 99);
            btnThumb.TabIndex = 2;
            btnThumb.UseVisualStyleBackColor = true;
            // 
            // lblImageNo
            // 
            lblImageNo.AutoSize = true;
            lblImageNo.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Bold, GraphicsUnit.Point, 0);
            lblImageNo.Location = new Point(45, 106);
            lblImageNo.Name = "lblImageNo";
            lblImageNo.Size = new Size(14, 13);
            lblImageNo.TabIndex = 3;
            lblImageNo.Text = "0";
            // 
            // UCThumb
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(lblImageNo);
            Controls.Add(btnThumb);
            Controls.Add(pbThumbNail);
            Name = "UCThumb";
            Size = new Size(105, 121);
            Load += UCThumb_Load;
            ((ISupportInitialize)pbThumbNail).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}

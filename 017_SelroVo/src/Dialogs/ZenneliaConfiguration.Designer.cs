using System.ComponentModel;
using System.Windows.Forms;

namespace SelroVo.Dialogs
{
    partial class ZenneliaConfiguration
    {
        /// <summary>
        /// Designer-Variable
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
        protected override void Dispose(bool disposing)
        {
            if(disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Windows Form-Designer generierter Code

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ZenneliaConfiguration));
            this.imageListDummyRequiredForTabSize = new System.Windows.Forms.ImageList(this.components);
            this._imageList = new System.Windows.Forms.ImageList(this.components);
            this._imageListSelected = new System.Windows.Forms.ImageList(this.components);
            this.allTabs = new SelroVo.Controls.MetroTabControl();
            this.settings = new System.Windows.Forms.TabPage();
            this.service = new System.Windows.Forms.TabPage();
            this.license = new System.Windows.Forms.TabPage();
            this.release = new System.Windows.Forms.TabPage();
            this.database = new System.Windows.Forms.TabPage();
            this.component = new System.Windows.Forms.TabPage();
            this.allTabs.SuspendLayout();
            this.SuspendLayout();
            // 
            // imageListDummyRequiredForTabSize
            // 
            this.imageListDummyRequiredForTabSize.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListDummyRequiredForTabSize.ImageStream")));
            this.imageListDummyRequiredForTabSize.TransparentColor = System.Drawing.Color.Transparent;
            this.imageListDummyRequiredForTabSize.Images.SetKeyName(0, "components.png");
            this.imageListDummyRequiredForTabSize.Images.SetKeyName(1, "database.png");
            this.imageListDummyRequiredForTabSize.Images.SetKeyName(2, "download.png");
            this.imageListDummyRequiredForTabSize.Images.SetKeyName(3, "licences.png");
            this.imageListDummyRequiredForTabSize.Images.SetKeyName(4, "service.png");
            this.imageListDummyRequiredForTabSize.Images.SetKeyName(5, "settings.png");
            // 
            // _imageList
            // 
            this._imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("_imageList.ImageStream")));
            this._imageList.TransparentColor = System.Drawing.Color.Transparent;
            this._imageList.Images.SetKeyName(0, "components.png");
            this._imageList.Images.SetKeyName(1, "database.png");
            this._imageList.Images.SetKeyName(2, "download.png");
            this._imageList.Images.SetKeyName(3, "licences.png");
            this._imageList.Images.SetKeyName(4, "service.png");
            this._imageList.Images.SetKeyName(5, "settings.png");
            // 
            // _imageListSelected
            // 
            this._imageListSelected.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("_imageListSelected.ImageStream")));
            this._imageListSelected.TransparentColor = System.Drawing.Color.Transparent;
            this._imageListSelected.Images.SetKeyName(0, "components_selected.png");
            this._imageListSelected.Images.SetKeyName(1, "database_selected.png");
            this._imageListSelected.Images.SetKeyName(2, "download_selected.png");
            this._imageListSelected.Images.SetKeyName(3, "licences_selected.png");
            this._imageListSelected.Images.SetKeyName(4, "service_selected.png");
            this._imageListSelected.Images.SetKeyName(5, "settings_selected.png");
            // 
            // allTabs
            // 
            this.allTabs.AllowDrop = true;
            this.allTabs.Controls.Add(this.settings);
            this.allTabs.Controls.Add(this.service);
            this.allTabs.Controls.Add(this.license);
            this.allTabs.Controls.Add(this.release);
            this.allTabs.Controls.Add(this.database);
            this.allTabs.Controls.Add(this.component);
            resources.ApplyResources(this.allTabs, "allTabs");
            this.allTabs.ImageList = this.imageListDummyRequiredForTabSize;
            this.allTabs.Name = "allTabs";
            this.allTabs.SelectedIndex = 0;
            this.allTabs.SelectedIndexChanged += new System.EventHandler(this.allTabs_SelectedIndexChanged);
            // 
            // settings
            // 
            resources.ApplyResources(this.settings, "settings");
            this.settings.Name = "settings";
            this.settings.UseVisualStyleBackColor = true;
            // 
            // service
            // 
            resources.ApplyResources(this.service, "service");
            this.service.Name = "service";
            this.service.UseVisualStyleBackColor = true;
            // 
            // license
            // 
            resources.ApplyResources(this.license, "license");
            this.license.Name = "license";
            this.license.UseVisualStyleBackColor = true;
            // 
            // release
            // 
            resources.ApplyResources(this.release, "release");
            this.release.Name = "release";
            this.release.UseVisualStyleBackColor = true;
            // 
            // database
            // 
            resources.ApplyResources(this.database, "database");
            this.database.Name = "database";
            this.database.UseVisualStyleBackColor = true;
            // 
            // component
            // 
            resources.ApplyResources(this.component, "component");
            this.component.Name = "component";
            this.component.UseVisualStyleBackColor = true;
            // 
            // ZenneliaConfiguration
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.allTabs);
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ZenneliaConfiguration";
            this.ShowIcon = false;
            this.Load += new System.EventHandler(this.ZenneliaConfiguration_Load);
            this.Shown += new System.EventHandler(this.SelvoTorSelection_Shown);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.SelvoTorSelection_KeyUp);
            this.Resize += new System.EventHandler(this.SelvoTorSelection_Resize);
            this.allTabs.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
        private Controls.MetroTabControl allTabs;
        private TabPage service;
        private TabPage settings;
        private TabPage license;
        private TabPage release;
        private TabPage database;
        private TabPage component;
        private ImageList _imageList;
        private ImageList _imageListSelected;
        private ImageList imageListDummyRequiredForTabSize;
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using ZALRELIN.Device;
using ZALRELIN.Database;
using A.Properties;

namespace A
{
    class NYB : WEB, UJP, XNP
    {
        private YJB device;

        private IYB folders;

        private List<string> supportedExtensions = new List<string>() {
            GEB.I(49701), GEB.I(49710), GEB.I(49717), GEB.I(49724), "gif", GEB.I(49731), GEB.I(49738), GEB.I(49745), GEB.I(49752), GEB.I(49759), "bmp", "png", "jpeg"
        };

        public NYB(YJB device)
        {
            this.device = device;

            this.folders = new IYB(this);
        }

        #region ICategory Member

        protected override bool PA(ZALRELIN.Device.YMN asyncResult, object obj)
        {
            return true;
        }

        protected override bool SA(ZALRELIN.Device.YMN asyncResult, object obj)
        {
            this.folders.ListClear();

            int count = 0;
            string[] dirs = new string[] { 
                this.device.ZW.KL,
                this.device.ZW.EL
            };

            this.ScanFolders(dirs, ref count);

            return true;
        }

        private void ScanFolders(string[] dirs, ref int count)
        {
            foreach (string dir in dirs)
            {
                if (Directory.Exists(dir))
                {
                    string[] files = Directory.GetFiles(dir);
                    if (files.Length > 0)
                    {
                        RYB itemCategory = this.folders.Z(dir, HNP.REAL_WORLD);

                        string file;
                        foreach (string f in files)
                        {
                            file = f;

                            if (this.supportedExtensions.Contains(Path.GetExtension(file).Trim('.').ToLower()))
                            {
                                count++;
                                JYB item = new JYB(itemCategory, count, file, MediaCategoryType.PHOTO); 

                                itemCategory.IG.Add(item);
                            }
                        }

                        itemCategory.IG.AcceptChanges();
                    }
                }
            }
        }

        protected override bool VZ(ZALRELIN.Device.YMN asyncResult, object obj)
        {
            this.folders.ListClear();

            return true;
        }
        #endregion

        #region ICategory Properties

        public new YJB JU
        {
            get
            {
                return this.device;
            }
        }

        public QAP HZ
        {
            get
            {
                return this.folders;
            }
        }

        public int EN
        {
            get
            {
                int numCount = 0;
                foreach (LAP itemC in this.folders)
                {
                    numCount += itemC.IG.Count;
                }

                return numCount;
            }
        }

        public HJP LR
        {
            get
            {
                return null;
            }
        }

        private static string[] imageExtensions = new string[] {
            "jpg", "bmp", "png", "jpeg", "gif", "tiff"
        };
        public string[] JW
        {
            get
            {
                return imageExtensions;
            }
        }

        public JXP AW
        {
            get
            {
                return MNS.DL(this.device.AW.ScreenSize, MediaType.Photo, HOB.FsPath);
            }
        }

        public NNP TW
        {
            get
            {
                return NNP.Photo;
            }
        }
        #endregion

    }
}

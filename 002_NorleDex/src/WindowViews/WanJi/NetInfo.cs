/*
 * Holds the values a bound view shows for network status and raises PropertyChanged when a setter
 * stores a new value. Getters substitute defaults for unset values (60 for the angle, "0" for
 * ping, "0.0" for speeds, "KB/s" for units, "0%" and "0,0" for progress). They write that default
 * back into the field without raising a notification. Progress is driven only through
 * CurrentPrecent. Its setter derives the percentage text and the CurrentProgress string, which has
 * no public setter.
 */
using System;
using System.ComponentModel;

namespace NorleDex.WindowViews.WanJi
{
    /// <summary>
    /// 主要用于界面显示
    /// </summary>
    public class NetInfo : INotifyPropertyChanged
    {
        /// <summary>
        /// Fallback the Angle getter uses whenever the stored angle is zero or negative.
        /// </summary>
        private double defaultValue = 60;

        private double angle;
        public double Angle
        {
            get
            {
                // A setter may store 0 or a negative value and notify, but the next read replaces
                // it with 60. Because the field then holds 60, setting 0 again counts as a change
                // and notifies again.
                if (this.angle <= 0)
                {
                    this.angle = this.defaultValue;
                }
                return angle;
            }

            set
            {
                // Exact double comparison, so only a bitwise-different value notifies.
                if (value != this.angle)
                {
                    this.angle = value;
                    this.NotifyPropertyChanged("Angle");
                }
            }
        }

        private string ping;
        public string PING
        {
            get
            {
                // Setting null or "" still notifies through the setter; readers then get "0", and
                // the field is overwritten without a second notification.
                if (string.IsNullOrEmpty(this.ping))
                {
                    this.ping = "0";
                }
                return ping;
            }

            set
            {
                if (value != this.ping)
                {
                    this.ping = value;
                    this.NotifyPropertyChanged("PING");
                }
            }
        }

        private string downloadSpeed;
        public string DownloadSpeed
        {
            get
            {
                if (string.IsNullOrEmpty(this.downloadSpeed))
                {
                    this.downloadSpeed = "0.0";
                }
                return downloadSpeed;
            }

            set
            {
                // String != compares contents, so assigning an equal string raises nothing.
                if (value != this.downloadSpeed)
                {
                    this.downloadSpeed = value;
                    this.NotifyPropertyChanged("DownloadSpeed");
                }
            }
        }

        private string downloadSpeedType;
        public string DownloadSpeedType
        {
            get
            {
                if (string.IsNullOrEmpty(this.downloadSpeedType))
                {
                    this.downloadSpeedType = "KB/s";
                }
                return downloadSpeedType;
            }

            set
            {
                if (value != this.downloadSpeedType)
                {
                    this.downloadSpeedType = value;
                    this.NotifyPropertyChanged("DownloadSpeedType");
                }
            }
        }


        private string uploadSpeed;
        public string UploadSpeed
        {
            get
            {
                if (string.IsNullOrEmpty(this.uploadSpeed))
                {
                    this.uploadSpeed = "0.0";
                }
                return uploadSpeed;
            }

            set
            {
                if (value != this.uploadSpeed)
                {
                    this.uploadSpeed = value;
                    this.NotifyPropertyChanged("UploadSpeed");
                }
            }
        }

        private string uploadSpeedType;
        public string UploadSpeedType
        {
            get
            {
                if (string.IsNullOrEmpty(this.uploadSpeedType))
                {
                    this.uploadSpeedType = "KB/s";
                }
                return uploadSpeedType;
            }

            set
            {
                if (value != this.uploadSpeedType)
                {
                    this.uploadSpeedType = value;
                    this.NotifyPropertyChanged("UploadSpeedType");
                }
            }
        }


        private double currentPrecent;
        public double CurrentPrecent
        {
            get
            {
                return currentPrecent;
            }

            // No equality check and no notification for CurrentPrecent itself. Every assignment
            // recomputes both derived strings, which notify only if their text differs.
            set
            {
                this.currentPrecent = value;
                // Treats the value as a fraction: 0.456 gives 45.6 formatted with F0 as "46%", and
                // 1.0 gives "100%".
                this.CurrentPrecentStr = String.Format("{0:F0}%", this.currentPrecent * 100);
                // Appends ",0" to the raw fraction, so 0.456 gives "0.456,0". double.ToString
                // follows the current culture's decimal separator.
                this.CurrentProgress = this.currentPrecent.ToString() + ",0";
            }
        }

        private string currentPrecentStr;
        public string CurrentPrecentStr
        {
            get
            {
                if (string.IsNullOrEmpty(this.currentPrecentStr))
                {
                    this.currentPrecentStr = "0%";
                }
                return currentPrecentStr;
            }

            set
            {
                if (value != this.currentPrecentStr)
                {
                    this.currentPrecentStr = value;
                    this.NotifyPropertyChanged("CurrentPrecentStr");
                }
            }
        }


        private string currentProgress;
        public string CurrentProgress
        {
            get
            {
                if (string.IsNullOrEmpty(this.currentProgress))
                {
                    this.currentProgress = "0,0";
                }
                return currentProgress;
            }

            // Private, so CurrentProgress changes only through the CurrentPrecent setter.
            private set
            {
                if (value != this.currentProgress)
                {
                    this.currentProgress = value;
                    this.NotifyPropertyChanged("CurrentProgress");
                }
            }
        }

        public NetInfo() { }

        #region 通知UI控件数据修改

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The string passed must equal the property name exactly, or bindings will not refresh.
        /// With no subscribers the null check makes this a no-op.
        /// </summary>
        private void NotifyPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}

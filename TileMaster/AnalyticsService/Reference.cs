namespace TileMaster.AnalyticsService {
    using System.Runtime.Serialization;
    using System;
    
    
    /// <summary>
    /// Response structure
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="AnalyticResponse", Namespace="http://schemas.datacontract.org/2004/07/WP7Analytics.Service")]
    public partial class AnalyticResponse : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string AdNetworkField;

        private bool SuccesseededField;

        private bool WorkingField;
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string AdNetwork {
            get {
                return this.AdNetworkField;
            }
            set {
                if ((object.ReferenceEquals(this.AdNetworkField, value) != true)) {
                    this.AdNetworkField = value;
                    this.RaisePropertyChanged(global::Resources.ResourceStrings.GetStringResource(1653));
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool Successeded {
            get {
                return this.SuccesseededField;
            }
            set {
                if ((this.SuccesseededField.Equals(value) != true)) {
                    this.SuccesseededField = value;
                    this.RaisePropertyChanged(global::Resources.ResourceStrings.GetStringResource(1672));
                }
            }
        }
        
        /// <remarks/>
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool Working {
            get {
                return this.WorkingField;
            }
            set {
                if ((this.WorkingField.Equals(value) != true)) {
                    this.WorkingField = value;
                    this.RaisePropertyChanged(global::Resources.ResourceStrings.GetStringResource(1695));
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }

}

namespace TileMaster.AnalyticsService {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class LogItemCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        private object[] results;
        
        public LogItemCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public TileMaster.AnalyticsService.AnalyticResponse Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((TileMaster.AnalyticsService.AnalyticResponse)(this.results[0]));
            }
        }
    }
}

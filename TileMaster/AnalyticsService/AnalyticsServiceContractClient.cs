namespace TileMaster.AnalyticsService {
    
    
    /// <summary>
    /// Class to provide access to the Web Service interface.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class AnalyticsServiceContractClient : System.ServiceModel.ClientBase<IAnalyticsServiceContract>, IAnalyticsServiceContract {
        
        private BeginOperationDelegate onBeginLogItemDelegate;
        
        private EndOperationDelegate onEndLogItemDelegate;
        
        private System.Threading.SendOrPostCallback onLogItemCompletedDelegate;
        
        private BeginOperationDelegate onBeginOpenDelegate;
        
        private EndOperationDelegate onEndOpenDelegate;
        
        private System.Threading.SendOrPostCallback onOpenCompletedDelegate;
        
        private BeginOperationDelegate onBeginCloseDelegate;
        
        private EndOperationDelegate onEndCloseDelegate;
        
        private System.Threading.SendOrPostCallback onCloseCompletedDelegate;

        public AnalyticsServiceContractClient() {
        }
        
        public AnalyticsServiceContractClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public AnalyticsServiceContractClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public AnalyticsServiceContractClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public AnalyticsServiceContractClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public System.Net.CookieContainer CookieContainer {
            get {
                System.ServiceModel.Channels.IHttpCookieContainerManager httpCookieContainerManager = this.InnerChannel.GetProperty<System.ServiceModel.Channels.IHttpCookieContainerManager>();
                if ((httpCookieContainerManager != null)) {
                    return httpCookieContainerManager.CookieContainer;
                }
                else {
                    return null;
                }
            }
            set {
                System.ServiceModel.Channels.IHttpCookieContainerManager httpCookieContainerManager = this.InnerChannel.GetProperty<System.ServiceModel.Channels.IHttpCookieContainerManager>();
                if ((httpCookieContainerManager != null)) {
                    httpCookieContainerManager.CookieContainer = value;
                }
                else {
                    throw new System.InvalidOperationException("Unable to set the CookieContainer. Please make sure the binding contains an HttpC" +
                            "ookieContainerBindingElement.");
                }
            }
        }
        
        public event System.EventHandler<LogItemCompletedEventArgs> LogItemCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> OpenCompleted;
        
        public event System.EventHandler<System.ComponentModel.AsyncCompletedEventArgs> CloseCompleted;

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.IAsyncResult IAnalyticsServiceContract.BeginLogItem(string appTitle, string version, string licence, string deviceUniqueID, string deviceModel, string region, bool qwerty, string sessions, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginLogItem(appTitle, version, licence, deviceUniqueID, deviceModel, region, qwerty, sessions, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        AnalyticResponse IAnalyticsServiceContract.EndLogItem(System.IAsyncResult result) {
            return base.Channel.EndLogItem(result);
        }
        
        private System.IAsyncResult OnBeginLogItem(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string appTitle = ((string)(inValues[0]));
            string version = ((string)(inValues[1]));
            string licence = ((string)(inValues[2]));
            string deviceUniqueID = ((string)(inValues[3]));
            string deviceModel = ((string)(inValues[4]));
            string region = ((string)(inValues[5]));
            bool qwerty = ((bool)(inValues[6]));
            string sessions = ((string)(inValues[7]));
            return ((IAnalyticsServiceContract)(this)).BeginLogItem(appTitle, version, licence, deviceUniqueID, deviceModel, region, qwerty, sessions, callback, asyncState);
        }
        
        private object[] OnEndLogItem(System.IAsyncResult result) {
            AnalyticResponse retVal = ((IAnalyticsServiceContract)(this)).EndLogItem(result);
            return new object[] {
                    retVal};
        }
        
        private void OnLogItemCompleted(object state) {
            if ((this.LogItemCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.LogItemCompleted(this, new LogItemCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void LogItemAsync(string appTitle, string version, string licence, string deviceUniqueID, string deviceModel, string region, bool qwerty, string sessions) {
            this.LogItemAsync(appTitle, version, licence, deviceUniqueID, deviceModel, region, qwerty, sessions, null);
        }
        
        public void LogItemAsync(string appTitle, string version, string licence, string deviceUniqueID, string deviceModel, string region, bool qwerty, string sessions, object userState) {
            if ((this.onBeginLogItemDelegate == null)) {
                this.onBeginLogItemDelegate = new BeginOperationDelegate(this.OnBeginLogItem);
            }
            if ((this.onEndLogItemDelegate == null)) {
                this.onEndLogItemDelegate = new EndOperationDelegate(this.OnEndLogItem);
            }
            if ((this.onLogItemCompletedDelegate == null)) {
                this.onLogItemCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnLogItemCompleted);
            }
            base.InvokeAsync(this.onBeginLogItemDelegate, new object[] {
                        appTitle,
                        version,
                        licence,
                        deviceUniqueID,
                        deviceModel,
                        region,
                        qwerty,
                        sessions}, this.onEndLogItemDelegate, this.onLogItemCompletedDelegate, userState);
        }
        
        private System.IAsyncResult OnBeginOpen(object[] inValues, System.AsyncCallback callback, object asyncState) {
            return ((System.ServiceModel.ICommunicationObject)(this)).BeginOpen(callback, asyncState);
        }
        
        private object[] OnEndOpen(System.IAsyncResult result) {
            ((System.ServiceModel.ICommunicationObject)(this)).EndOpen(result);
            return null;
        }
        
        private void OnOpenCompleted(object state) {
            if ((this.OpenCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.OpenCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void OpenAsync() {
            this.OpenAsync(null);
        }
        
        public void OpenAsync(object userState) {
            if ((this.onBeginOpenDelegate == null)) {
                this.onBeginOpenDelegate = new BeginOperationDelegate(this.OnBeginOpen);
            }
            if ((this.onEndOpenDelegate == null)) {
                this.onEndOpenDelegate = new EndOperationDelegate(this.OnEndOpen);
            }
            if ((this.onOpenCompletedDelegate == null)) {
                this.onOpenCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnOpenCompleted);
            }
            base.InvokeAsync(this.onBeginOpenDelegate, null, this.onEndOpenDelegate, this.onOpenCompletedDelegate, userState);
        }
        
        private System.IAsyncResult OnBeginClose(object[] inValues, System.AsyncCallback callback, object asyncState) {
            return ((System.ServiceModel.ICommunicationObject)(this)).BeginClose(callback, asyncState);
        }
        
        private object[] OnEndClose(System.IAsyncResult result) {
            ((System.ServiceModel.ICommunicationObject)(this)).EndClose(result);
            return null;
        }
        
        private void OnCloseCompleted(object state) {
            if ((this.CloseCompleted != null)) {
                InvokeAsyncCompletedEventArgs e = ((InvokeAsyncCompletedEventArgs)(state));
                this.CloseCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void CloseAsync() {
            this.CloseAsync(null);
        }
        
        public void CloseAsync(object userState) {
            if ((this.onBeginCloseDelegate == null)) {
                this.onBeginCloseDelegate = new BeginOperationDelegate(this.OnBeginClose);
            }
            if ((this.onEndCloseDelegate == null)) {
                this.onEndCloseDelegate = new EndOperationDelegate(this.OnEndClose);
            }
            if ((this.onCloseCompletedDelegate == null)) {
                this.onCloseCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnCloseCompleted);
            }
            base.InvokeAsync(this.onBeginCloseDelegate, null, this.onEndCloseDelegate, this.onCloseCompletedDelegate, userState);
        }
        
        protected override IAnalyticsServiceContract CreateChannel() {
            return new AnalyticsServiceChannel(this);
        }
        
        private class AnalyticsServiceChannel : ChannelBase<IAnalyticsServiceContract>, IAnalyticsServiceContract {
            
            public AnalyticsServiceChannel(System.ServiceModel.ClientBase<IAnalyticsServiceContract> client) : 
                    base(client) {
            }
            
            public System.IAsyncResult BeginLogItem(string appTitle, string version, string licence, string deviceUniqueID, string deviceModel, string region, bool qwerty, string sessions, System.AsyncCallback callback, object asyncState) {
                object[] _args = new object[8];
                _args[0] = appTitle;
                _args[1] = version;
                _args[2] = licence;
                _args[3] = deviceUniqueID;
                _args[4] = deviceModel;
                _args[5] = region;
                _args[6] = qwerty;
                _args[7] = sessions;
                System.IAsyncResult _result = base.BeginInvoke("LogItem", _args, callback, asyncState);
                return _result;
            }
            
            public AnalyticResponse EndLogItem(System.IAsyncResult result) {
                object[] _args = new object[0];
                AnalyticResponse _result = ((AnalyticResponse)(base.EndInvoke("LogItem", _args, result)));
                return _result;
            }
        }
    }
}

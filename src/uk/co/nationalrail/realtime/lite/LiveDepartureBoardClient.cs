namespace BusArrivals.uk.co.nationalrail.realtime.lite {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.3752.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="LDBServiceSoap", Namespace="http://thalesgroup.com/RTTI/2017-10-01/ldb/")]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(BaseServiceDetails))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(BaseServiceItem))]
    [System.Xml.Serialization.XmlIncludeAttribute(typeof(BaseStationBoard))]
    public class LiveDepartureBoardClient : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private AccessToken accessTokenValueField;
        
        private System.Threading.SendOrPostCallback GetDepartureBoardOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetArrivalBoardOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetArrivalDepartureBoardOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetServiceDetailsOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetDepBoardWithDetailsOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetArrBoardWithDetailsOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetArrDepBoardWithDetailsOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetNextDeparturesOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetNextDeparturesWithDetailsOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetFastestDeparturesOperationCompleted;
        
        private System.Threading.SendOrPostCallback GetFastestDeparturesWithDetailsOperationCompleted;
        
        private bool useDefaultCredentialsSetExplicitly;
        
        public LiveDepartureBoardClient() {
            this.Url = "https://lite.realtime.nationalrail.co.uk/OpenLDBWS/ldb11.asmx";
            if ((this.IsLocalFileSystemWebService(this.Url) == true)) {
                this.UseDefaultCredentials = true;
                this.useDefaultCredentialsSetExplicitly = false;
            }
            else {
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        public AccessToken AccessTokenValue {
            get {
                return this.accessTokenValueField;
            }
            set {
                this.accessTokenValueField = value;
            }
        }
        
        public new string Url {
            get {
                return base.Url;
            }
            set {
                if ((((this.IsLocalFileSystemWebService(base.Url) == true) 
                            && (this.useDefaultCredentialsSetExplicitly == false)) 
                            && (this.IsLocalFileSystemWebService(value) == false))) {
                    base.UseDefaultCredentials = false;
                }
                base.Url = value;
            }
        }
        
        public new bool UseDefaultCredentials {
            get {
                return base.UseDefaultCredentials;
            }
            set {
                base.UseDefaultCredentials = value;
                this.useDefaultCredentialsSetExplicitly = true;
            }
        }
        
        public event GetDepartureBoardCompletedEventHandler GetDepartureBoardCompleted;
        
        public event GetArrivalBoardCompletedEventHandler GetArrivalBoardCompleted;
        
        public event GetArrivalDepartureBoardCompletedEventHandler GetArrivalDepartureBoardCompleted;
        
        public event GetServiceDetailsCompletedEventHandler GetServiceDetailsCompleted;
        
        public event GetDepBoardWithDetailsCompletedEventHandler GetDepBoardWithDetailsCompleted;
        
        public event GetArrBoardWithDetailsCompletedEventHandler GetArrBoardWithDetailsCompleted;
        
        public event GetArrDepBoardWithDetailsCompletedEventHandler GetArrDepBoardWithDetailsCompleted;
        
        public event GetNextDeparturesCompletedEventHandler GetNextDeparturesCompleted;
        
        public event GetNextDeparturesWithDetailsCompletedEventHandler GetNextDeparturesWithDetailsCompleted;
        
        public event GetFastestDeparturesCompletedEventHandler GetFastestDeparturesCompleted;
        
        public event GetFastestDeparturesWithDetailsCompletedEventHandler GetFastestDeparturesWithDetailsCompleted;
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("AccessTokenValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://thalesgroup.com/RTTI/2012-01-13/ldb/GetDepartureBoard", RequestElementName="GetDepartureBoardRequest", RequestNamespace="http://thalesgroup.com/RTTI/2017-10-01/ldb/", ResponseNamespace="http://thalesgroup.com/RTTI/2017-10-01/ldb/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("GetStationBoardResult")]
        public StationBoard2 GetDepartureBoard(ushort numRows, string crs, string filterCrs, [System.ComponentModel.DefaultValueAttribute(FilterType.to)] FilterType filterType, [System.ComponentModel.DefaultValueAttribute(0)] int timeOffset, [System.ComponentModel.DefaultValueAttribute(120)] int timeWindow) {
            object[] results = this.Invoke("GetDepartureBoard", new object[] {
                        numRows,
                        crs,
                        filterCrs,
                        filterType,
                        timeOffset,
                        timeWindow});
            return ((StationBoard2)(results[0]));
        }
        
        public void GetDepartureBoardAsync(ushort numRows, string crs, string filterCrs, FilterType filterType, int timeOffset, int timeWindow) {
            this.GetDepartureBoardAsync(numRows, crs, filterCrs, filterType, timeOffset, timeWindow, null);
        }
        
        public void GetDepartureBoardAsync(ushort numRows, string crs, string filterCrs, FilterType filterType, int timeOffset, int timeWindow, object userState) {
            if ((this.GetDepartureBoardOperationCompleted == null)) {
                this.GetDepartureBoardOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetDepartureBoardOperationCompleted);
            }
            this.InvokeAsync("GetDepartureBoard", new object[] {
                        numRows,
                        crs,
                        filterCrs,
                        filterType,
                        timeOffset,
                        timeWindow}, this.GetDepartureBoardOperationCompleted, userState);
        }
        
        private void OnGetDepartureBoardOperationCompleted(object arg) {
            if ((this.GetDepartureBoardCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetDepartureBoardCompleted(this, new GetDepartureBoardCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("AccessTokenValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://thalesgroup.com/RTTI/2012-01-13/ldb/GetArrivalBoard", RequestElementName="GetArrivalBoardRequest", RequestNamespace="http://thalesgroup.com/RTTI/2017-10-01/ldb/", ResponseNamespace="http://thalesgroup.com/RTTI/2017-10-01/ldb/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("GetStationBoardResult")]
        public StationBoard2 GetArrivalBoard(ushort numRows, string crs, string filterCrs, [System.ComponentModel.DefaultValueAttribute(FilterType.to)] FilterType filterType, [System.ComponentModel.DefaultValueAttribute(0)] int timeOffset, [System.ComponentModel.DefaultValueAttribute(120)] int timeWindow) {
            object[] results = this.Invoke("GetArrivalBoard", new object[] {
                        numRows,
                        crs,
                        filterCrs,
                        filterType,
                        timeOffset,
                        timeWindow});
            return ((StationBoard2)(results[0]));
        }
        
        public void GetArrivalBoardAsync(ushort numRows, string crs, string filterCrs, FilterType filterType, int timeOffset, int timeWindow) {
            this.GetArrivalBoardAsync(numRows, crs, filterCrs, filterType, timeOffset, timeWindow, null);
        }
        
        public void GetArrivalBoardAsync(ushort numRows, string crs, string filterCrs, FilterType filterType, int timeOffset, int timeWindow, object userState) {
            if ((this.GetArrivalBoardOperationCompleted == null)) {
                this.GetArrivalBoardOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetArrivalBoardOperationCompleted);
            }
            this.InvokeAsync("GetArrivalBoard", new object[] {
                        numRows,
                        crs,
                        filterCrs,
                        filterType,
                        timeOffset,
                        timeWindow}, this.GetArrivalBoardOperationCompleted, userState);
        }
        
        private void OnGetArrivalBoardOperationCompleted(object arg) {
            if ((this.GetArrivalBoardCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetArrivalBoardCompleted(this, new GetArrivalBoardCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("AccessTokenValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://thalesgroup.com/RTTI/2012-01-13/ldb/GetArrivalDepartureBoard", RequestElementName="GetArrivalDepartureBoardRequest", RequestNamespace="http://thalesgroup.com/RTTI/2017-10-01/ldb/", ResponseNamespace="http://thalesgroup.com/RTTI/2017-10-01/ldb/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("GetStationBoardResult")]
        public StationBoard2 GetArrivalDepartureBoard(ushort numRows, string crs, string filterCrs, [System.ComponentModel.DefaultValueAttribute(FilterType.to)] FilterType filterType, [System.ComponentModel.DefaultValueAttribute(0)] int timeOffset, [System.ComponentModel.DefaultValueAttribute(120)] int timeWindow) {
            object[] results = this.Invoke("GetArrivalDepartureBoard", new object[] {
                        numRows,
                        crs,
                        filterCrs,
                        filterType,
                        timeOffset,
                        timeWindow});
            return ((StationBoard2)(results[0]));
        }
        
        public void GetArrivalDepartureBoardAsync(ushort numRows, string crs, string filterCrs, FilterType filterType, int timeOffset, int timeWindow) {
            this.GetArrivalDepartureBoardAsync(numRows, crs, filterCrs, filterType, timeOffset, timeWindow, null);
        }
        
        public void GetArrivalDepartureBoardAsync(ushort numRows, string crs, string filterCrs, FilterType filterType, int timeOffset, int timeWindow, object userState) {
            if ((this.GetArrivalDepartureBoardOperationCompleted == null)) {
                this.GetArrivalDepartureBoardOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetArrivalDepartureBoardOperationCompleted);
            }
            this.InvokeAsync("GetArrivalDepartureBoard", new object[] {
                        numRows,
                        crs,
                        filterCrs,
                        filterType,
                        timeOffset,
                        timeWindow}, this.GetArrivalDepartureBoardOperationCompleted, userState);
        }
        
        private void OnGetArrivalDepartureBoardOperationCompleted(object arg) {
            if ((this.GetArrivalDepartureBoardCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetArrivalDepartureBoardCompleted(this, new GetArrivalDepartureBoardCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("AccessTokenValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://thalesgroup.com/RTTI/2012-01-13/ldb/GetServiceDetails", RequestElementName="GetServiceDetailsRequest", RequestNamespace="http://thalesgroup.com/RTTI/2017-10-01/ldb/", ResponseNamespace="http://thalesgroup.com/RTTI/2017-10-01/ldb/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public ServiceDetails GetServiceDetails(string serviceID) {
            object[] results = this.Invoke("GetServiceDetails", new object[] {
                        serviceID});
            return ((ServiceDetails)(results[0]));
        }
        
        public void GetServiceDetailsAsync(string serviceID) {
            this.GetServiceDetailsAsync(serviceID, null);
        }
        
        public void GetServiceDetailsAsync(string serviceID, object userState) {
            if ((this.GetServiceDetailsOperationCompleted == null)) {
                this.GetServiceDetailsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetServiceDetailsOperationCompleted);
            }
            this.InvokeAsync("GetServiceDetails", new object[] {
                        serviceID}, this.GetServiceDetailsOperationCompleted, userState);
        }
        
        private void OnGetServiceDetailsOperationCompleted(object arg) {
            if ((this.GetServiceDetailsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetServiceDetailsCompleted(this, new GetServiceDetailsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("AccessTokenValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://thalesgroup.com/RTTI/2015-05-14/ldb/GetDepBoardWithDetails", RequestElementName="GetDepBoardWithDetailsRequest", RequestNamespace="http://thalesgroup.com/RTTI/2017-10-01/ldb/", ResponseNamespace="http://thalesgroup.com/RTTI/2017-10-01/ldb/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("GetStationBoardResult")]
        public StationBoardWithDetails2 GetDepBoardWithDetails(ushort numRows, string crs, string filterCrs, [System.ComponentModel.DefaultValueAttribute(FilterType.to)] FilterType filterType, int timeOffset, int timeWindow) {
            object[] results = this.Invoke("GetDepBoardWithDetails", new object[] {
                        numRows,
                        crs,
                        filterCrs,
                        filterType,
                        timeOffset,
                        timeWindow});
            return ((StationBoardWithDetails2)(results[0]));
        }
        
        public void GetDepBoardWithDetailsAsync(ushort numRows, string crs, string filterCrs, FilterType filterType, int timeOffset, int timeWindow) {
            this.GetDepBoardWithDetailsAsync(numRows, crs, filterCrs, filterType, timeOffset, timeWindow, null);
        }
        
        public void GetDepBoardWithDetailsAsync(ushort numRows, string crs, string filterCrs, FilterType filterType, int timeOffset, int timeWindow, object userState) {
            if ((this.GetDepBoardWithDetailsOperationCompleted == null)) {
                this.GetDepBoardWithDetailsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetDepBoardWithDetailsOperationCompleted);
            }
            this.InvokeAsync("GetDepBoardWithDetails", new object[] {
                        numRows,
                        crs,
                        filterCrs,
                        filterType,
                        timeOffset,
                        timeWindow}, this.GetDepBoardWithDetailsOperationCompleted, userState);
        }
        
        private void OnGetDepBoardWithDetailsOperationCompleted(object arg) {
            if ((this.GetDepBoardWithDetailsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetDepBoardWithDetailsCompleted(this, new GetDepBoardWithDetailsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("AccessTokenValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://thalesgroup.com/RTTI/2015-05-14/ldb/GetArrBoardWithDetails", RequestElementName="GetArrBoardWithDetailsRequest", RequestNamespace="http://thalesgroup.com/RTTI/2017-10-01/ldb/", ResponseNamespace="http://thalesgroup.com/RTTI/2017-10-01/ldb/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("GetStationBoardResult")]
        public StationBoardWithDetails2 GetArrBoardWithDetails(ushort numRows, string crs, string filterCrs, [System.ComponentModel.DefaultValueAttribute(FilterType.to)] FilterType filterType, int timeOffset, int timeWindow) {
            object[] results = this.Invoke("GetArrBoardWithDetails", new object[] {
                        numRows,
                        crs,
                        filterCrs,
                        filterType,
                        timeOffset,
                        timeWindow});
            return ((StationBoardWithDetails2)(results[0]));
        }
        
        public void GetArrBoardWithDetailsAsync(ushort numRows, string crs, string filterCrs, FilterType filterType, int timeOffset, int timeWindow) {
            this.GetArrBoardWithDetailsAsync(numRows, crs, filterCrs, filterType, timeOffset, timeWindow, null);
        }
        
        public void GetArrBoardWithDetailsAsync(ushort numRows, string crs, string filterCrs, FilterType filterType, int timeOffset, int timeWindow, object userState) {
            if ((this.GetArrBoardWithDetailsOperationCompleted == null)) {
                this.GetArrBoardWithDetailsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetArrBoardWithDetailsOperationCompleted);
            }
            this.InvokeAsync("GetArrBoardWithDetails", new object[] {
                        numRows,
                        crs,
                        filterCrs,
                        filterType,
                        timeOffset,
                        timeWindow}, this.GetArrBoardWithDetailsOperationCompleted, userState);
        }
        
        private void OnGetArrBoardWithDetailsOperationCompleted(object arg) {
            if ((this.GetArrBoardWithDetailsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetArrBoardWithDetailsCompleted(this, new GetArrBoardWithDetailsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("AccessTokenValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://thalesgroup.com/RTTI/2015-05-14/ldb/GetArrDepBoardWithDetails", RequestElementName="GetArrDepBoardWithDetailsRequest", RequestNamespace="http://thalesgroup.com/RTTI/2017-10-01/ldb/", ResponseNamespace="http://thalesgroup.com/RTTI/2017-10-01/ldb/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("GetStationBoardResult")]
        public StationBoardWithDetails2 GetArrDepBoardWithDetails(ushort numRows, string crs, string filterCrs, [System.ComponentModel.DefaultValueAttribute(FilterType.to)] FilterType filterType, [System.ComponentModel.DefaultValueAttribute(0)] int timeOffset, [System.ComponentModel.DefaultValueAttribute(120)] int timeWindow) {
            object[] results = this.Invoke("GetArrDepBoardWithDetails", new object[] {
                        numRows,
                        crs,
                        filterCrs,
                        filterType,
                        timeOffset,
                        timeWindow});
            return ((StationBoardWithDetails2)(results[0]));
        }
        
        public void GetArrDepBoardWithDetailsAsync(ushort numRows, string crs, string filterCrs, FilterType filterType, int timeOffset, int timeWindow) {
            this.GetArrDepBoardWithDetailsAsync(numRows, crs, filterCrs, filterType, timeOffset, timeWindow, null);
        }
        
        public void GetArrDepBoardWithDetailsAsync(ushort numRows, string crs, string filterCrs, FilterType filterType, int timeOffset, int timeWindow, object userState) {
            if ((this.GetArrDepBoardWithDetailsOperationCompleted == null)) {
                this.GetArrDepBoardWithDetailsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetArrDepBoardWithDetailsOperationCompleted);
            }
            this.InvokeAsync("GetArrDepBoardWithDetails", new object[] {
                        numRows,
                        crs,
                        filterCrs,
                        filterType,
                        timeOffset,
                        timeWindow}, this.GetArrDepBoardWithDetailsOperationCompleted, userState);
        }
        
        private void OnGetArrDepBoardWithDetailsOperationCompleted(object arg) {
            if ((this.GetArrDepBoardWithDetailsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetArrDepBoardWithDetailsCompleted(this, new GetArrDepBoardWithDetailsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("AccessTokenValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://thalesgroup.com/RTTI/2015-05-14/ldb/GetNextDepartures", RequestElementName="GetNextDeparturesRequest", RequestNamespace="http://thalesgroup.com/RTTI/2017-10-01/ldb/", ResponseNamespace="http://thalesgroup.com/RTTI/2017-10-01/ldb/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("DeparturesBoard")]
        public DeparturesBoard2 GetNextDepartures(string crs, [System.Xml.Serialization.XmlArrayItemAttribute("crs", IsNullable=false)] string[] filterList, [System.ComponentModel.DefaultValueAttribute(0)] int timeOffset, [System.ComponentModel.DefaultValueAttribute(120)] int timeWindow) {
            object[] results = this.Invoke("GetNextDepartures", new object[] {
                        crs,
                        filterList,
                        timeOffset,
                        timeWindow});
            return ((DeparturesBoard2)(results[0]));
        }
        
        public void GetNextDeparturesAsync(string crs, string[] filterList, int timeOffset, int timeWindow) {
            this.GetNextDeparturesAsync(crs, filterList, timeOffset, timeWindow, null);
        }
        
        public void GetNextDeparturesAsync(string crs, string[] filterList, int timeOffset, int timeWindow, object userState) {
            if ((this.GetNextDeparturesOperationCompleted == null)) {
                this.GetNextDeparturesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetNextDeparturesOperationCompleted);
            }
            this.InvokeAsync("GetNextDepartures", new object[] {
                        crs,
                        filterList,
                        timeOffset,
                        timeWindow}, this.GetNextDeparturesOperationCompleted, userState);
        }
        
        private void OnGetNextDeparturesOperationCompleted(object arg) {
            if ((this.GetNextDeparturesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetNextDeparturesCompleted(this, new GetNextDeparturesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("AccessTokenValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://thalesgroup.com/RTTI/2015-05-14/ldb/GetNextDeparturesWithDetails", RequestElementName="GetNextDeparturesWithDetailsRequest", RequestNamespace="http://thalesgroup.com/RTTI/2017-10-01/ldb/", ResponseNamespace="http://thalesgroup.com/RTTI/2017-10-01/ldb/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("DeparturesBoard")]
        public DeparturesBoardWithDetails2 GetNextDeparturesWithDetails(string crs, [System.Xml.Serialization.XmlArrayItemAttribute("crs", IsNullable=false)] string[] filterList, [System.ComponentModel.DefaultValueAttribute(0)] int timeOffset, [System.ComponentModel.DefaultValueAttribute(120)] int timeWindow) {
            object[] results = this.Invoke("GetNextDeparturesWithDetails", new object[] {
                        crs,
                        filterList,
                        timeOffset,
                        timeWindow});
            return ((DeparturesBoardWithDetails2)(results[0]));
        }
        
        public void GetNextDeparturesWithDetailsAsync(string crs, string[] filterList, int timeOffset, int timeWindow) {
            this.GetNextDeparturesWithDetailsAsync(crs, filterList, timeOffset, timeWindow, null);
        }
        
        public void GetNextDeparturesWithDetailsAsync(string crs, string[] filterList, int timeOffset, int timeWindow, object userState) {
            if ((this.GetNextDeparturesWithDetailsOperationCompleted == null)) {
                this.GetNextDeparturesWithDetailsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetNextDeparturesWithDetailsOperationCompleted);
            }
            this.InvokeAsync("GetNextDeparturesWithDetails", new object[] {
                        crs,
                        filterList,
                        timeOffset,
                        timeWindow}, this.GetNextDeparturesWithDetailsOperationCompleted, userState);
        }
        
        private void OnGetNextDeparturesWithDetailsOperationCompleted(object arg) {
            if ((this.GetNextDeparturesWithDetailsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetNextDeparturesWithDetailsCompleted(this, new GetNextDeparturesWithDetailsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("AccessTokenValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://thalesgroup.com/RTTI/2015-05-14/ldb/GetFastestDepartures", RequestElementName="GetFastestDeparturesRequest", RequestNamespace="http://thalesgroup.com/RTTI/2017-10-01/ldb/", ResponseNamespace="http://thalesgroup.com/RTTI/2017-10-01/ldb/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("DeparturesBoard")]
        public DeparturesBoard2 GetFastestDepartures(string crs, [System.Xml.Serialization.XmlArrayItemAttribute("crs", IsNullable=false)] string[] filterList, [System.ComponentModel.DefaultValueAttribute(0)] int timeOffset, [System.ComponentModel.DefaultValueAttribute(120)] int timeWindow) {
            object[] results = this.Invoke("GetFastestDepartures", new object[] {
                        crs,
                        filterList,
                        timeOffset,
                        timeWindow});
            return ((DeparturesBoard2)(results[0]));
        }
        
        public void GetFastestDeparturesAsync(string crs, string[] filterList, int timeOffset, int timeWindow) {
            this.GetFastestDeparturesAsync(crs, filterList, timeOffset, timeWindow, null);
        }
        
        public void GetFastestDeparturesAsync(string crs, string[] filterList, int timeOffset, int timeWindow, object userState) {
            if ((this.GetFastestDeparturesOperationCompleted == null)) {
                this.GetFastestDeparturesOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetFastestDeparturesOperationCompleted);
            }
            this.InvokeAsync("GetFastestDepartures", new object[] {
                        crs,
                        filterList,
                        timeOffset,
                        timeWindow}, this.GetFastestDeparturesOperationCompleted, userState);
        }
        
        private void OnGetFastestDeparturesOperationCompleted(object arg) {
            if ((this.GetFastestDeparturesCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetFastestDeparturesCompleted(this, new GetFastestDeparturesCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        [System.Web.Services.Protocols.SoapHeaderAttribute("AccessTokenValue")]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://thalesgroup.com/RTTI/2015-05-14/ldb/GetFastestDeparturesWithDetails", RequestElementName="GetFastestDeparturesWithDetailsRequest", RequestNamespace="http://thalesgroup.com/RTTI/2017-10-01/ldb/", ResponseNamespace="http://thalesgroup.com/RTTI/2017-10-01/ldb/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [return: System.Xml.Serialization.XmlElementAttribute("DeparturesBoard")]
        public DeparturesBoardWithDetails2 GetFastestDeparturesWithDetails(string crs, [System.Xml.Serialization.XmlArrayItemAttribute("crs", IsNullable=false)] string[] filterList, [System.ComponentModel.DefaultValueAttribute(0)] int timeOffset, [System.ComponentModel.DefaultValueAttribute(120)] int timeWindow) {
            object[] results = this.Invoke("GetFastestDeparturesWithDetails", new object[] {
                        crs,
                        filterList,
                        timeOffset,
                        timeWindow});
            return ((DeparturesBoardWithDetails2)(results[0]));
        }
        
        public void GetFastestDeparturesWithDetailsAsync(string crs, string[] filterList, int timeOffset, int timeWindow) {
            this.GetFastestDeparturesWithDetailsAsync(crs, filterList, timeOffset, timeWindow, null);
        }
        
        public void GetFastestDeparturesWithDetailsAsync(string crs, string[] filterList, int timeOffset, int timeWindow, object userState) {
            if ((this.GetFastestDeparturesWithDetailsOperationCompleted == null)) {
                this.GetFastestDeparturesWithDetailsOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetFastestDeparturesWithDetailsOperationCompleted);
            }
            this.InvokeAsync("GetFastestDeparturesWithDetails", new object[] {
                        crs,
                        filterList,
                        timeOffset,
                        timeWindow}, this.GetFastestDeparturesWithDetailsOperationCompleted, userState);
        }
        
        private void OnGetFastestDeparturesWithDetailsOperationCompleted(object arg) {
            if ((this.GetFastestDeparturesWithDetailsCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetFastestDeparturesWithDetailsCompleted(this, new GetFastestDeparturesWithDetailsCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
        
        private bool IsLocalFileSystemWebService(string url) {
            if (((url == null) 
                        || (url == string.Empty))) {
                return false;
            }
            System.Uri wsUri = new System.Uri(url);
            if (((wsUri.Port >= 1024) 
                        && (string.Compare(wsUri.Host, "localHost", System.StringComparison.OrdinalIgnoreCase) == 0))) {
                return true;
            }
            return false;
        }
    }
}

namespace BusArrivals.uk.co.nationalrail.realtime.lite
{
    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("System.Xml", "4.8.3752.0")]
    [System.Xml.Serialization.XmlType(Namespace = "http://thalesgroup.com/RTTI/2013-11-28/Token/types")]
    [System.Xml.Serialization.XmlRoot(Namespace = "http://thalesgroup.com/RTTI/2013-11-28/Token/types", IsNullable = false)]
    public partial class AccessToken : System.Web.Services.Protocols.SoapHeader
    {
        public string TokenValue;
    }

    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("System.Xml", "4.8.3752.0")]
    [System.Xml.Serialization.XmlType(Namespace = "http://thalesgroup.com/RTTI/2012-01-13/ldb/types")]
    public partial class NRCCMessage
    {
        [System.Xml.Serialization.XmlText]
        public string Value;
    }

    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("System.Xml", "4.8.3752.0")]
    [System.Xml.Serialization.XmlType(Namespace = "http://thalesgroup.com/RTTI/2015-11-27/ldb/types")]
    public partial class ServiceLocation
    {
        public string locationName;

        public string crs;

        public string via;

        public string futureChangeTo;

        public bool assocIsCancelled;
    }

    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("System.Xml", "4.8.3752.0")]
    [System.Xml.Serialization.XmlType(TypeName = "CallingPoint", Namespace = "http://thalesgroup.com/RTTI/2017-10-01/ldb/types")]
    public partial class CallingPoint1
    {
        public string locationName;

        public string crs;

        public string st;

        public string et;

        public string at;

        public bool isCancelled;

        public int length;
    }

    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("System.Xml", "4.8.3752.0")]
    [System.Xml.Serialization.XmlType(TypeName = "ArrayOfCallingPoints", Namespace = "http://thalesgroup.com/RTTI/2017-10-01/ldb/types")]
    public partial class ArrayOfCallingPoints1
    {
        [System.Xml.Serialization.XmlElement("callingPoint")]
        public CallingPoint1[] callingPoint;
    }

    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("System.Xml", "4.8.3752.0")]
    [System.Xml.Serialization.XmlType(Namespace = "http://thalesgroup.com/RTTI/2015-11-27/ldb/types")]
    public partial class BaseStationBoard
    {
        public System.DateTime generatedAt;

        public string locationName;

        public string crs;

        [System.Xml.Serialization.XmlArrayItem("message", Namespace = "http://thalesgroup.com/RTTI/2012-01-13/ldb/types", IsNullable = false)]
        public NRCCMessage[] nrccMessages;

        public bool platformAvailable;

        [System.ComponentModel.DefaultValue(true)]
        public bool areServicesAvailable = true;
    }

    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("System.Xml", "4.8.3752.0")]
    [System.Xml.Serialization.XmlType(Namespace = "http://thalesgroup.com/RTTI/2015-11-27/ldb/types")]
    public partial class BaseServiceItem
    {
        public string sta;

        public string eta;

        public string std;

        public string etd;

        public string platform;

        public string @operator;

        public string operatorCode;

        public bool isCancelled;

        public int length;

        public string cancelReason;

        public string delayReason;

        public string serviceID;

        [System.Xml.Serialization.XmlArrayItem("adhocAlertText", Namespace = "http://thalesgroup.com/RTTI/2012-01-13/ldb/types", IsNullable = false)]
        public string[] adhocAlerts;
    }

    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("System.Xml", "4.8.3752.0")]
    [System.Xml.Serialization.XmlType(TypeName = "ServiceItem", Namespace = "http://thalesgroup.com/RTTI/2016-02-16/ldb/types")]
    public partial class ServiceItem1 : BaseServiceItem
    {
        public string rsid;

        [System.Xml.Serialization.XmlArrayItem("location", Namespace = "http://thalesgroup.com/RTTI/2015-11-27/ldb/types", IsNullable = false)]
        public ServiceLocation[] origin;

        [System.Xml.Serialization.XmlArrayItem("location", Namespace = "http://thalesgroup.com/RTTI/2015-11-27/ldb/types", IsNullable = false)]
        public ServiceLocation[] destination;
    }

    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("System.Xml", "4.8.3752.0")]
    [System.Xml.Serialization.XmlType(TypeName = "ServiceItemWithCallingPoints", Namespace = "http://thalesgroup.com/RTTI/2017-10-01/ldb/types")]
    public partial class ServiceItemWithCallingPoints1 : ServiceItem1
    {
        [System.Xml.Serialization.XmlArrayItem("callingPointList", IsNullable = false)]
        public ArrayOfCallingPoints1[] previousCallingPoints;

        [System.Xml.Serialization.XmlArrayItem("callingPointList", IsNullable = false)]
        public ArrayOfCallingPoints1[] subsequentCallingPoints;
    }

    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("System.Xml", "4.8.3752.0")]
    [System.Xml.Serialization.XmlType(TypeName = "StationBoard", Namespace = "http://thalesgroup.com/RTTI/2017-10-01/ldb/types")]
    public partial class StationBoard2 : BaseStationBoard
    {
        [System.Xml.Serialization.XmlArrayItem("service", IsNullable = false)]
        public ServiceItem1[] trainServices;
    }

    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("System.Xml", "4.8.3752.0")]
    [System.Xml.Serialization.XmlType(TypeName = "StationBoardWithDetails", Namespace = "http://thalesgroup.com/RTTI/2017-10-01/ldb/types")]
    public partial class StationBoardWithDetails2 : BaseStationBoard
    {
        [System.Xml.Serialization.XmlArrayItem("service", IsNullable = false)]
        public ServiceItemWithCallingPoints1[] trainServices;
    }

    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("System.Xml", "4.8.3752.0")]
    [System.Xml.Serialization.XmlType(TypeName = "DeparturesBoard", Namespace = "http://thalesgroup.com/RTTI/2017-10-01/ldb/types")]
    public partial class DeparturesBoard2 : BaseStationBoard
    {
    }

    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("System.Xml", "4.8.3752.0")]
    [System.Xml.Serialization.XmlType(TypeName = "DeparturesBoardWithDetails", Namespace = "http://thalesgroup.com/RTTI/2017-10-01/ldb/types")]
    public partial class DeparturesBoardWithDetails2 : BaseStationBoard
    {
    }

    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("System.Xml", "4.8.3752.0")]
    [System.Xml.Serialization.XmlType(Namespace = "http://thalesgroup.com/RTTI/2017-10-01/ldb/types")]
    public partial class BaseServiceDetails
    {
        public System.DateTime generatedAt;

        public string locationName;

        public string crs;

        public string @operator;

        public string operatorCode;

        public string rsid;

        public bool isCancelled;

        public int length;

        public string platform;

        public string sta;

        public string eta;

        public string std;

        public string etd;
    }

    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("System.Xml", "4.8.3752.0")]
    [System.Xml.Serialization.XmlType(Namespace = "http://thalesgroup.com/RTTI/2017-10-01/ldb/types")]
    public partial class ServiceDetails : BaseServiceDetails
    {
        [System.Xml.Serialization.XmlArrayItem("callingPointList", IsNullable = false)]
        public ArrayOfCallingPoints1[] previousCallingPoints;

        [System.Xml.Serialization.XmlArrayItem("callingPointList", IsNullable = false)]
        public ArrayOfCallingPoints1[] subsequentCallingPoints;
    }

    [System.CodeDom.Compiler.GeneratedCode("System.Web.Services", "4.8.3752.0")]
    public delegate void GetServiceDetailsCompletedEventHandler(object sender, GetServiceDetailsCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCode("System.Web.Services", "4.8.3752.0")]
    public delegate void GetNextDeparturesWithDetailsCompletedEventHandler(object sender, GetNextDeparturesWithDetailsCompletedEventArgs e);

    /// <summary>
    /// Result of an asynchronous board or service call; reading Result rethrows the call's error.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("System.Web.Services", "4.8.3752.0")]
    public abstract class LdbCompletedEventArgs<T> : System.ComponentModel.AsyncCompletedEventArgs
    {
        private readonly object[] results;

        internal LdbCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) :
            base(exception, cancelled, userState)
        {
            this.results = results;
        }

        public T Result
        {
            get
            {
                this.RaiseExceptionIfNecessary();
                return (T)this.results[0];
            }
        }
    }

    public class GetDepartureBoardCompletedEventArgs : LdbCompletedEventArgs<StationBoard2>
    {
        internal GetDepartureBoardCompletedEventArgs(object[] r, System.Exception e, bool c, object u) : base(r, e, c, u) { }
    }

    public class GetArrivalBoardCompletedEventArgs : LdbCompletedEventArgs<StationBoard2>
    {
        internal GetArrivalBoardCompletedEventArgs(object[] r, System.Exception e, bool c, object u) : base(r, e, c, u) { }
    }

    public class GetArrivalDepartureBoardCompletedEventArgs : LdbCompletedEventArgs<StationBoard2>
    {
        internal GetArrivalDepartureBoardCompletedEventArgs(object[] r, System.Exception e, bool c, object u) : base(r, e, c, u) { }
    }

    public class GetServiceDetailsCompletedEventArgs : LdbCompletedEventArgs<ServiceDetails>
    {
        internal GetServiceDetailsCompletedEventArgs(object[] r, System.Exception e, bool c, object u) : base(r, e, c, u) { }
    }

    public class GetDepBoardWithDetailsCompletedEventArgs : LdbCompletedEventArgs<StationBoardWithDetails2>
    {
        internal GetDepBoardWithDetailsCompletedEventArgs(object[] r, System.Exception e, bool c, object u) : base(r, e, c, u) { }
    }

    public class GetArrBoardWithDetailsCompletedEventArgs : LdbCompletedEventArgs<StationBoardWithDetails2>
    {
        internal GetArrBoardWithDetailsCompletedEventArgs(object[] r, System.Exception e, bool c, object u) : base(r, e, c, u) { }
    }

    public class GetArrDepBoardWithDetailsCompletedEventArgs : LdbCompletedEventArgs<StationBoardWithDetails2>
    {
        internal GetArrDepBoardWithDetailsCompletedEventArgs(object[] r, System.Exception e, bool c, object u) : base(r, e, c, u) { }
    }

    public class GetNextDeparturesCompletedEventArgs : LdbCompletedEventArgs<DeparturesBoard2>
    {
        internal GetNextDeparturesCompletedEventArgs(object[] r, System.Exception e, bool c, object u) : base(r, e, c, u) { }
    }

    public class GetNextDeparturesWithDetailsCompletedEventArgs : LdbCompletedEventArgs<DeparturesBoardWithDetails2>
    {
        internal GetNextDeparturesWithDetailsCompletedEventArgs(object[] r, System.Exception e, bool c, object u) : base(r, e, c, u) { }
    }

    public class GetFastestDeparturesCompletedEventArgs : LdbCompletedEventArgs<DeparturesBoard2>
    {
        internal GetFastestDeparturesCompletedEventArgs(object[] r, System.Exception e, bool c, object u) : base(r, e, c, u) { }
    }

    public class GetFastestDeparturesWithDetailsCompletedEventArgs : LdbCompletedEventArgs<DeparturesBoardWithDetails2>
    {
        internal GetFastestDeparturesWithDetailsCompletedEventArgs(object[] r, System.Exception e, bool c, object u) : base(r, e, c, u) { }
    }
}

namespace BusArrivals.uk.co.nationalrail.realtime.lite
{
    [System.Serializable]
    [System.CodeDom.Compiler.GeneratedCode("System.Xml", "4.8.3752.0")]
    [System.Xml.Serialization.XmlType(Namespace = "http://thalesgroup.com/RTTI/2007-10-10/ldb/commontypes")]
    public enum FilterType
    {
        to = 0,
        from = 1,
    }

    [System.CodeDom.Compiler.GeneratedCode("System.Web.Services", "4.8.3752.0")]
    public delegate void GetArrBoardWithDetailsCompletedEventHandler(object sender, GetArrBoardWithDetailsCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCode("System.Web.Services", "4.8.3752.0")]
    public delegate void GetArrDepBoardWithDetailsCompletedEventHandler(object sender, GetArrDepBoardWithDetailsCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCode("System.Web.Services", "4.8.3752.0")]
    public delegate void GetArrivalBoardCompletedEventHandler(object sender, GetArrivalBoardCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCode("System.Web.Services", "4.8.3752.0")]
    public delegate void GetArrivalDepartureBoardCompletedEventHandler(object sender, GetArrivalDepartureBoardCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCode("System.Web.Services", "4.8.3752.0")]
    public delegate void GetDepBoardWithDetailsCompletedEventHandler(object sender, GetDepBoardWithDetailsCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCode("System.Web.Services", "4.8.3752.0")]
    public delegate void GetDepartureBoardCompletedEventHandler(object sender, GetDepartureBoardCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCode("System.Web.Services", "4.8.3752.0")]
    public delegate void GetFastestDeparturesCompletedEventHandler(object sender, GetFastestDeparturesCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCode("System.Web.Services", "4.8.3752.0")]
    public delegate void GetFastestDeparturesWithDetailsCompletedEventHandler(object sender, GetFastestDeparturesWithDetailsCompletedEventArgs e);

    [System.CodeDom.Compiler.GeneratedCode("System.Web.Services", "4.8.3752.0")]
    public delegate void GetNextDeparturesCompletedEventHandler(object sender, GetNextDeparturesCompletedEventArgs e);
}

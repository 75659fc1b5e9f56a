using System;
using System.Collections.Generic;

namespace BusArrivals.Core.Tfl
{
    public class Line
    {
        ///<summary>
        ///Gets or sets id
        ///</summary>
        public string Id { get; set; }
        ///<summary>
        ///Gets or sets created
        ///</summary>
        public DateTime Created { get; set; }
        ///<summary>
        ///Gets or sets modified
        ///</summary>
        public DateTime Modified { get; set; }

        ///<summary>
        ///Gets or sets mode name
        ///</summary>
        public string ModeName { get; set; }

        ///<summary>
        ///Gets or sets name
        ///</summary>
        public string Name { get; set; }

        ///<summary>
        ///Gets or sets crowding
        ///</summary>
        public Crowding Crowding { get; set; }

        ///<summary>
        ///Gets or sets lineStatuses
        ///</summary>
        public List<LineStatus> LineStatuses { get; set; }

        ///<summary>
        ///Gets or sets serviceTypes
        ///</summary>
        public List<LineServiceTypeInfo> ServiceTypes { get; set; }
        /// <summary>
        /// Comparison is exact and case-sensitive; overground, dlr and tflrail are shown with tube.
        /// </summary>
        public LineStatusGroup LineStatusGroup
        {
            get
            {
                if (ModeName == "tube" || ModeName == "dlr" || ModeName == "overground" || ModeName == "tflrail") return LineStatusGroup.Tube;
                if (ModeName == "national-rail") return LineStatusGroup.NationalRail;
                if (ModeName == "bus") return LineStatusGroup.Bus;

                // Any other mode, including a null ModeName, falls back to Unknown.
                return LineStatusGroup.Unknown; // default, should not happen
            }
        }
    }

    public class Crowding
    {
        public Crowding() { }
    }

    public class LineStatus
    {
        ///<summary>
        ///Gets or sets id
        ///</summary>
        public int Id { get; set; }

        ///<summary>
        ///Gets or sets statusSeverity
        ///</summary>
        public int StatusSeverity { get; set; }

        ///<summary>
        ///Gets or sets statusSeverityDescription
        ///</summary>
        public string StatusSeverityDescription { get; set; }

        public Disruption Disruption { get; set; }
    }

    public class LineServiceTypeInfo
    {
        ///<summary>
        ///Gets or sets name
        ///</summary>
        public string Name { get; set; }

        ///<summary>
        ///Gets or sets uri
        ///</summary>
        public string Uri { get; set; }
    }

    public class Disruption
    {
        ///<summary>
        ///Gets or sets additionalInfo
        ///</summary>
        public string AdditionalInfo { get; set; }

        ///<summary>
        ///Gets or sets category
        ///</summary>
        public string Category { get; set; }

        ///<summary>
        ///Gets or sets categoryDescription
        ///</summary>
        public string CategoryDescription { get; set; }

        ///<summary>
        ///Gets or sets closureText
        ///</summary>
        public string ClosureText { get; set; }

        ///<summary>
        ///Gets or sets created
        ///</summary>
        public DateTime Created { get; set; }

        ///<summary>
        ///Gets or sets description
        ///</summary>
        public string Description { get; set; }
    }

    /// <summary>
    /// A named group of lines for display; nothing here checks that the lines share a status group.
    /// </summary>
    public class GrouppedLineStatus
    {
        public string GroupName { get; set; }

        public List<Line> Lines { get; set; }
    }
}

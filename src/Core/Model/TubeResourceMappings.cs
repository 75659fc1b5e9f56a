/*
 * Maps line identifiers to Android drawable and color resource ids through two static lookup
 * tables keyed by the same private id constants. Both lookups return 0 for an id they do not hold,
 * so callers get a zero id rather than an exception. Only the image table has an entry for "rb1",
 * so that id yields an image but a color id of 0.
 */
using System.Collections.Generic;

namespace BusArrivals.Core.Model
{
	public static class TubeResourceMappings
	{
		/// <summary>
		/// Keys are lowercase hyphenated ids, and the dictionaries use the default case-sensitive
		/// string comparer, so "Central" finds nothing while "central" matches.
		/// </summary>
		private const string Bakerloo = "bakerloo";
		private const string Central = "central";
		private const string Circle = "circle";
		private const string District = "district";
		private const string Dlr = "dlr";
		private const string Hammersmith = "hammersmith-city";
		private const string Jubilee = "jubilee";
		private const string Metropolitan = "metropolitan";
		private const string Northern = "northern";
		private const string Overground = "london-overground";
		private const string Piccadilly = "piccadilly";
		private const string TflRail = "tfl-rail";
		private const string Victoria = "victoria";
		private const string Waterloo = "waterloo-city";
		private const string RiverBus1 = "rb1";

		private static readonly Dictionary<string, int> imageMappings = new Dictionary<string, int>{
			{ Bakerloo, Resource.Drawable.bakerloo },
			{ Central, Resource.Drawable.central },
			{ Circle, Resource.Drawable.circle },
			{ District, Resource.Drawable.district },
			{ Dlr, Resource.Drawable.dlr },
			{ Hammersmith, Resource.Drawable.hammersmithandcity },
			{ Jubilee, Resource.Drawable.jubilee },
			{ Metropolitan, Resource.Drawable.metropolitan },
			{ Northern, Resource.Drawable.northern },
			{ Overground, Resource.Drawable.overground },
			{ Piccadilly, Resource.Drawable.piccadilly },
			{ TflRail, Resource.Drawable.TflRail },
			{ Victoria, Resource.Drawable.victoria },
			{ Waterloo, Resource.Drawable.waterlooandcity },
			{ RiverBus1,Resource.Drawable.RiverBus }
		};

		private static readonly Dictionary<string, int> colorMappings = new Dictionary<string, int>{
			{ Bakerloo, Resource.Color.bakeoo},
			{ Central, Resource.Color.central },
			{ Circle, Resource.Color.circle },
			{ District, Resource.Color.district },
			{ Dlr, Resource.Color.dlr },
			{ Hammersmith, Resource.Color.hammersmithAndCity },
			{ Jubilee, Resource.Color.jubilee },
			{ Metropolitan, Resource.Color.metropolitan },
			{ Northern, Resource.Color.northern },
			{ Overground, Resource.Color.overground },
			{ Piccadilly, Resource.Color.piccadilly },
			{ TflRail, Resource.Color.piccadilly },
			{ Victoria, Resource.Color.victoria },
			{ Waterloo, Resource.Color.waterlooandcity }
		};

		/// <summary>
		/// Tests for the key, then reads it; an unknown id returns 0 instead of throwing, and a
		/// null lineId makes ContainsKey throw ArgumentNullException.
		/// </summary>
		public static int GetImageResourceId(string lineId)
		{
			if (imageMappings.ContainsKey(lineId))
			{
				return imageMappings[lineId];
			}

			return 0;
		}

		/// <summary>
		/// Same lookup against the color table; ids present only in the image table, such as "rb1",
		/// return 0 here.
		/// </summary>
		public static int GetColorRescourceId(string lineId)
		{
			if (colorMappings.ContainsKey(lineId))
			{
				return colorMappings[lineId];
			}

			return 0;
		}
	}
}

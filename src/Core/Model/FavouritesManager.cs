/*
 * Keeps the user's favourite stops as a JSON list in a file under the personal folder, along with
 * an in-memory copy of that list and a set of their NaptanId values. Changes follow one pattern:
 * GetItems returns a list the caller may alter, the caller edits it, and SaveItems writes it back
 * and clears both caches so the next read reloads the file. The adders turn different stop types
 * into FavouritesItem and skip ids already present. RemoveFavorite remembers the removed item so
 * UndoLastDeleted can put it back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using BusArrivals.Core.Tfl.Api;
using System.Linq;
using BusArrivals.Core.Tfl;

namespace BusArrivals.Core.Model
{
    public static class FavouritesManager
    {
        private const string fileName = "favourites";
        private static readonly string path = Path.Combine(Environment.GetFolderPath (Environment.SpecialFolder.Personal), fileName);
        /// <summary>
        /// Serialises cache and file access inside GetItems and SaveItems.
        /// </summary>
        private static object locker = new object ();
        /// <summary>
        /// Set by RemoveFavorite and read by UndoLastDeleted; it is null when the removed id was
        /// not in the list.
        /// </summary>
        private static FavouritesItem lastRemoved;

        static HashSet<string> favouritesIds;

        /// <summary>
        /// Returns the shared set itself, not a copy. A missing or unreadable file gives an empty
        /// set; an unreadable one is first copied to favourites.bak.
        /// </summary>
        public static HashSet<string> GetFavIds()
        {
            if (favouritesIds == null)
                GetItems (); // get list, list sets up hashset
            // A missing or unparseable file leaves the set unset, so an empty set is kept here
            // until SaveItems clears it.
            if (favouritesIds == null)
                favouritesIds = new HashSet<string> ();
            return favouritesIds;
        }
            

        static List<FavouritesItem> cachedFavorites;
        public static List<FavouritesItem> GetItems()
        {
            lock (locker)
            {
                if (cachedFavorites != null)
                {
                    // Callers get a new list each time, so editing it leaves the cache alone until
                    // SaveItems runs; the items themselves are the same objects as in the cache.
                    return cachedFavorites.Select(x => x).ToList();
                }

                if (File.Exists (path)) {
                    using (var sw = new StreamReader (path, System.Text.Encoding.UTF8)) {
                        var serial = sw.ReadToEnd ();
                        try { 
                            
                            // Entries with a null PlatformName are dropped; the adders store an
                            // empty string instead of null, so their items pass this filter.
                            var items = JsonConvert.DeserializeObject<List<FavouritesItem>> (serial).Where (x => x.PlatformName != null).ToList ();

                            favouritesIds = new HashSet<string> (items.Select (x => x.NaptanId));

                            // The cache gets its own copy, so the caller may change the list
                            // returned below.
                            cachedFavorites = items.Select(x => x).ToList();

                            return items;
                        } catch(Exception) {
                            // An unreadable file is kept aside, so the next save does not lose
                            // the favourites it holds.
                            File.Copy (path, path + ".bak", true);
                        }
                    }
                }

                // Reached when the file is missing or failed to parse.
                return new List<FavouritesItem> ();
            }
        }
        static void AddFavourite(FavouritesItem item)
        {
            var items = GetItems ();

            if (item != null)
                if (!items.Exists (x => x.NaptanId == item.NaptanId)) {
                    items.Add (item);
                }

            SaveItems (items);

        }
        public static void AddMatchedStop(MatchedStop matchedStop)
        {
            var item = new FavouritesItem
            {
                LineNames = matchedStop.Lines.Select(x => x.Name).ToArray(),
                NaptanId = matchedStop.Id,
                PlatformName = matchedStop.StopLetter ?? "",
                StationName = matchedStop.Name,
                FriendlyName = matchedStop.Name,
                Towards = matchedStop.Towards,
                StopType = matchedStop.StopType
            };
           

            AddFavourite (item);
        }

        public static void Rename(string naptamId, string newName)
        {
            var items = GetItems ();

            var item = items.FirstOrDefault (x => x.NaptanId == naptamId);
            item.FriendlyName = newName;

            SaveItems (items);
        }
            
        public static void AddStopPoint(StopPoint stopPoint)
        {
            var item = new FavouritesItem
            {
                LineNames = stopPoint.GetLineNames(),
                NaptanId = stopPoint.Id,
                PlatformName = stopPoint.StopLetter ?? "",
                StationName = stopPoint.CommonName,
                FriendlyName = stopPoint.CommonName,
                Towards = stopPoint.GetTowardsDirection(),
                StopType = stopPoint.StopType
            };

            AddFavourite (item);
        }

        public static void  AddCachedStopPoint(CachedStopPoint stopPoint)
        {
            var item = new FavouritesItem
            {
                LineNames = stopPoint.GetLineNames(),
                NaptanId = stopPoint.NaptanId,
                PlatformName = stopPoint.StopLetter ?? "",
                StationName = stopPoint.CommonName,
                FriendlyName = stopPoint.CommonName,
                Towards = stopPoint.Towards,
                StopType = stopPoint.StopType
            };

            AddFavourite (item);
        }


        public static void SaveItems(List<FavouritesItem> items){
            lock (locker) 
            {
                // Clearing both caches first means any later reader rereads what was just written;
                // the file is overwritten whole, not appended to.
                favouritesIds = null;
                cachedFavorites = null;

                using (var sw = new StreamWriter (path, false, System.Text.Encoding.UTF8)) {
                    var serial = JsonConvert.SerializeObject (items);
                    sw.Write (serial);
                }
            }
        }

        public static bool IsFavourite(string naptamId){
            var items = GetItems ();
            return items.Any (x => x.NaptanId == naptamId);
        }

        public static void RemoveFavorite(string naptamid)
        {
            var items = GetItems ();

            // When the id is absent this becomes null, and the list is saved unchanged.
            lastRemoved = items.FirstOrDefault (x => x.NaptanId == naptamid);

            items = items.Where (x => x.NaptanId != naptamid).ToList ();

            SaveItems (items);
            
        }

        public static void DeleteAllFavourites()
        {
            SaveItems (new List<FavouritesItem>());
        }

        public static void MoveUp(string naptamid)
        {
            var items = GetItems ();

            // Counts the items before the match, which gives the match's index; e.g. for [A,B,C]
            // and id C it gives 2, so C swaps with B.
            var index = items.TakeWhile (t => t.NaptanId != naptamid).Count ();

            if (index == 0)
                return; // no need to move

           
            var swap = items [index - 1];
            items [index - 1] = items [index];
            items [index] = swap;

            SaveItems (items);
        }

        public static void MoveDown(string naptamid)
        {
            var items = GetItems ();

            var index = items.TakeWhile (t => t.NaptanId != naptamid).Count ();

            // The last item cannot go lower.
            if (index == items.Count - 1)
                return; // no need to move

            var swap = items [index + 1];
            items [index + 1] = items [index];
            items [index] = swap;

            SaveItems (items);
        }

        /// <summary>
        /// Moves the item at from to position to by adjacent swaps, shifting the items in between
        /// by one; e.g. from 1 to 3 on [A,B,C,D] gives [A,C,D,B].
        /// </summary>
        public static void MoveItem(int from, int to){

            var items = GetItems ();

            if (from < to) {
                for (int i = from; i < to; i++) {
                    var da = items [i];
                    items [i] = items [i + 1];
                    items [i + 1] = da;
                }
            } else {
                for (int i = from; i > to; i--) {
                    var da = items [i];
                    items [i] = items [i - 1];
                    items [i - 1] = da;
                }
            }

            SaveItems (items);

        }

        public static void UndoLastDeleted()
        {
            // The restored item goes to the end of the list rather than its old place, and it is
            // skipped if its id was added again in the meantime.
            AddFavourite (lastRemoved);
            
        }

    }
}

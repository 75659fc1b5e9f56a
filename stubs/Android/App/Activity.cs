// Stand-in for android.app.Activity: lifecycle driven by the host, content view, options menu.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.App
{
    /// <summary>Stand-in for android.app.Activity.</summary>
    public class Activity : ContextWrapper
    {
        FrameLayout _content;
        LayoutInflater _inflater;
        internal IMenu Menu;
        internal bool Resumed;
        internal readonly List<object> MenuContributors = new List<object>();

        internal FrameLayout Content => _content ?? (_content = new FrameLayout(this));

        public Intent Intent { get; set; }

        public bool IsFinishing { get; private set; }

        public bool IsDestroyed { get; private set; }

        public string Title { get; set; }

        public virtual LayoutInflater LayoutInflater => _inflater ?? (_inflater = new LayoutInflater(this));

        public virtual MenuInflater MenuInflater => new MenuInflater(this);

        public virtual void SetContentView(int layoutResID)
        {
            Content.RemoveAllViews();
            LayoutInflater.Inflate(layoutResID, Content, true);
        }

        public virtual void SetContentView(View view)
        {
            Content.RemoveAllViews();
            Content.AddView(view);
        }

        public T FindViewById<T>(int id) where T : View => Content.FindViewById<T>(id);

        public View FindViewById(int id) => Content.FindViewById(id);

        /// <summary>Runs at once on the UI thread, else posts to it.</summary>
        public void RunOnUiThread(Action action)
        {
            if (StandIn.Loop == null || StandIn.Loop.IsCurrent)
            {
                action();
            }
            else
            {
                StandIn.Post(action);
            }
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnStart()
        {
        }

        protected virtual void OnRestart()
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnStop()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        public virtual bool OnCreateOptionsMenu(IMenu menu) => true;

        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;

        public virtual void InvalidateOptionsMenu() => StandIn.Post(() => BuildMenu());

        public virtual void OnBackPressed() => Finish();

        public virtual void Finish()
        {
            if (IsFinishing)
            {
                return;
            }
            IsFinishing = true;
            StandIn.Post(Close);
        }

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, Permission[] grantResults)
        {
        }

        /// <summary>Asks the host: it grants what the manifest asks for, then answers the activity.</summary>
        public void RequestPermissions(string[] permissions, int requestCode) => RequestPermissionsFor(permissions, (p, g) => OnRequestPermissionsResult(requestCode, p, g));

        internal void RequestPermissionsFor(string[] permissions, Action<string[], Permission[]> answer)
        {
            StandIn.Post(() =>
            {
                var results = permissions.Select(p =>
                {
                    if (StandIn.ManifestPermissions.Contains(p))
                    {
                        StandIn.Granted.Add(p);
                    }
                    return StandIn.Granted.Contains(p) ? Permission.Granted : Permission.Denied;
                }).ToArray();
                answer(permissions, results);
            });
        }

        /// <summary>Fragments hosted by this activity whose menus count (none here; FragmentActivity adds them).</summary>
        internal virtual IEnumerable<object> MenuFragments() => Enumerable.Empty<object>();

        internal virtual void CreateFragmentMenu(object fragment, IMenu menu)
        {
        }

        internal virtual void DestroyFragmentMenu(object fragment)
        {
        }

        internal virtual bool FragmentItemSelected(IMenuItem item) => false;

        /// <summary>Builds the options menu: the activity's first, then every fragment's.</summary>
        internal void BuildMenu()
        {
            if (IsDestroyed)
            {
                return;
            }
            foreach (var item in (Menu as Menu)?.Items.Where(i => i.Expanded).ToList() ?? new List<MenuItem>())
            {
                item.CollapseActionView();
            }
            foreach (var f in MenuContributors)
            {
                DestroyFragmentMenu(f);
            }
            MenuContributors.Clear();
            var menu = new Menu(this);
            OnCreateOptionsMenu(menu);
            foreach (var f in MenuFragments().ToList())
            {
                CreateFragmentMenu(f, menu);
                MenuContributors.Add(f);
            }
            Menu = menu;
        }

        /// <summary>A chosen menu item goes to the activity, then to the fragments.</summary>
        internal bool SelectMenuItem(IMenuItem item)
        {
            if (((MenuItem)item).Click())
            {
                return true;
            }
            return OnOptionsItemSelected(item) || FragmentItemSelected(item);
        }

        internal virtual void DispatchStart()
        {
        }

        internal virtual void DispatchResume()
        {
        }

        internal virtual void DispatchPause()
        {
        }

        internal virtual void DispatchStop()
        {
        }

        internal virtual void DispatchDestroy()
        {
        }

        /// <summary>Opens the activity an intent names on top of the stack (on the UI loop).</summary>
        internal static void Launch(Intent intent)
        {
            if (intent.ComponentType == null)
            {
                return;
            }
            StandIn.Post(() =>
            {
                var below = StandIn.Top;
                below?.Pause();
                var activity = (Activity)Activator.CreateInstance(intent.ComponentType);
                activity.Intent = intent;
                StandIn.Activities.Add(activity);
                activity.OnCreate(null);
                activity.OnStart();
                activity.DispatchStart();
                activity.Resume();
                below?.Stop();
            });
        }

        internal void Pause()
        {
            if (!Resumed)
            {
                return;
            }
            Resumed = false;
            DispatchPause();
            OnPause();
        }

        internal void Resume()
        {
            Resumed = true;
            OnResume();
            DispatchResume();
            BuildMenu();
        }

        void Stop()
        {
            DispatchStop();
            OnStop();
        }

        void Close()
        {
            var wasTop = StandIn.Top == this;
            Pause();
            var index = StandIn.Activities.IndexOf(this);
            var below = index > 0 ? StandIn.Activities[index - 1] : null;
            if (wasTop && below != null)
            {
                below.OnRestart();
                below.OnStart();
                below.DispatchStart();
                below.Resume();
            }
            Stop();
            foreach (var item in (Menu as Menu)?.Items.Where(i => i.Expanded).ToList() ?? new List<MenuItem>())
            {
                item.CollapseActionView();
            }
            foreach (var f in MenuContributors)
            {
                DestroyFragmentMenu(f);
            }
            MenuContributors.Clear();
            DispatchDestroy();
            OnDestroy();
            IsDestroyed = true;
            StandIn.Activities.Remove(this);
            StandIn.Dialogs.RemoveAll(d => d.Owner == this);
        }
    }

    /// <summary>Stand-in for the Activity attribute; the host starts the one with MainLauncher.</summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }

        public string Theme { get; set; }

        public bool MainLauncher { get; set; }

        public ScreenOrientation ScreenOrientation { get; set; }
    }
}

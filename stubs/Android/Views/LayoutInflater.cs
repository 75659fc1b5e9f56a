// Stand-in for android.view.LayoutInflater: builds stand-in views from the app's layout XML files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.App;
using Android.Content;
using Android.Util;
using Android.Widget;

namespace Android.Views
{
    /// <summary>Stand-in for android.view.LayoutInflater.</summary>
    public class LayoutInflater : Java.Lang.Object
    {
        static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";
        static Dictionary<string, Type> _viewTypes;

        public LayoutInflater(Context context)
        {
            Context = context;
        }

        public Context Context { get; }

        public static LayoutInflater From(Context context) => new LayoutInflater(context);

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);

        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            View view;
            if (resource == Android.Resource.Layout.SimpleListItem1 || resource == Android.Resource.Layout.SimpleSpinnerDropDownItem)
            {
                view = new TextView(Context) { Id = Android.Resource.Id.Text1 };
            }
            else
            {
                var name = Content.Res.Resources.NameOf(resource)?.Item2 ?? throw new InvalidOperationException("Unknown layout 0x" + resource.ToString("x"));
                var element = Load(name);
                // A merge root is attached to root even when attachToRoot is false. A null root
                // ends in a NullReferenceException rather than Android's InflateException.
                if (element.Name.LocalName == "merge")
                {
                    foreach (var child in element.Elements())
                    {
                        root.AddView(Create(child, root));
                    }
                    return root;
                }
                view = Create(element, root);
            }
            if (attachToRoot && root != null)
            {
                root.AddView(view);
                return root;
            }
            return view;
        }

        static XElement Load(string name)
        {
            var path = Path.Combine(StandIn.AppDir ?? ".", "Resources", "layout", name + ".xml");
            if (!File.Exists(path))
            {
                path = Path.Combine(StandIn.AppDir ?? ".", "Resources", "layout", name.ToLowerInvariant() + ".xml");
            }
            return XDocument.Load(path).Root;
        }

        View Create(XElement e, ViewGroup parent)
        {
            if (e.Name.LocalName == "include")
            {
                var layout = ((string)e.Attribute("layout")).Split('/').Last();
                var included = Create(Load(layout), parent);
                var includeId = (string)e.Attribute(AndroidNs + "id");
                if (includeId != null)
                {
                    included.Id = IdFrom(includeId);
                }
                return included;
            }
            var attrs = new AttributeSet(e);
            var type = ViewType(e.Name.LocalName == "view" ? (string)e.Attribute("class") : e.Name.LocalName);
            var view = (View)Construct(type, attrs);
            var id = (string)e.Attribute(AndroidNs + "id");
            if (id != null)
            {
                view.Id = IdFrom(id);
            }
            var lp = parent != null ? parent.GenerateLayoutParams(attrs) : new ViewGroup.LayoutParams(Size(attrs, "layout_width"), Size(attrs, "layout_height"));
            view.LayoutParameters = lp;
            var behavior = attrs.GetAttributeValue(null, "layout_behavior");
            if (behavior != null && lp is Support.Design.Widget.CoordinatorLayout.LayoutParams clp)
            {
                clp.Behavior = (Support.Design.Widget.CoordinatorLayout.Behavior)CreateBehavior(Content.Res.Resources.Resolve(behavior), attrs);
            }
            view.ApplyAttributes(attrs);
            if (view is ViewGroup group)
            {
                foreach (var child in e.Elements())
                {
                    group.AddView(Create(child, group));
                }
                group.OnFinishInflate();
            }
            return view;
        }

        internal static int Size(IAttributeSet attrs, string name)
        {
            var v = attrs.GetAttributeValue(null, name);
            // A missing width or height gives match_parent here; Android's inflater throws when
            // one is missing.
            if (v == null || v == "match_parent" || v == "fill_parent")
            {
                return ViewGroup.LayoutParams.MatchParent;
            }
            if (v == "wrap_content")
            {
                return ViewGroup.LayoutParams.WrapContent;
            }
            var digits = new string(v.TakeWhile(c => char.IsDigit(c) || c == '.').ToArray());
            // Every unit except px is scaled by a fixed 2.625, whatever the display, so "16dp" and
            // "16sp" both give 42 and "16px" gives 16.
            return float.TryParse(digits, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var f) ? (int)(f * (v.EndsWith("px") ? 1 : 2.625f)) : ViewGroup.LayoutParams.WrapContent;
        }

        static int IdFrom(string text)
        {
            var name = text.Split('/').Last();
            // Of the framework ids, only text1 is known; any other @android: id gives 0.
            if (text.StartsWith("@android:"))
            {
                return name == "text1" ? Android.Resource.Id.Text1 : 0;
            }
            return Content.Res.Resources.IdOf("id", name);
        }

        Java.Lang.Object CreateBehavior(string name, IAttributeSet attrs)
        {
            var type = StandIn.AppAssembly?.GetType(name) ?? ViewType(name, typeof(Support.Design.Widget.CoordinatorLayout.Behavior));
            return (Java.Lang.Object)Construct(type, attrs, true);
        }

        object Construct(Type type, IAttributeSet attrs, bool any = false)
        {
            var ctor = type.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) });
            if (ctor != null)
            {
                return ctor.Invoke(new object[] { Context, attrs });
            }
            // Falls back to a Context-only constructor or a parameterless one, where Android's
            // inflater requires the (Context, IAttributeSet) constructor.
            ctor = type.GetConstructor(new[] { typeof(Context) });
            if (ctor != null)
            {
                return ctor.Invoke(new object[] { Context });
            }
            return Activator.CreateInstance(type);
        }

        /// <summary>The stand-in or app type for an XML element name.</summary>
        static Type ViewType(string name, Type baseType = null)
        {
            baseType = baseType ?? typeof(View);
            var app = StandIn.AppAssembly?.GetType(name);
            if (app != null)
            {
                return app;
            }
            if (_viewTypes == null)
            {
                _viewTypes = new Dictionary<string, Type>();
                foreach (var t in typeof(View).Assembly.GetTypes().Where(t => t.IsPublic || t.IsNestedPublic).OrderBy(t => t.Namespace == "Android.Widget" || t.Namespace == "Android.Views" ? 0 : 1))
                {
                    if (!t.IsAbstract && !_viewTypes.ContainsKey(t.Name))
                    {
                        _viewTypes[t.Name] = t;
                    }
                }
            }
            var simple = name.Split('.').Last();
            if (_viewTypes.TryGetValue(simple, out var type) && baseType.IsAssignableFrom(type))
            {
                return type;
            }
            throw new InvalidOperationException("No stand-in view for <" + name + ">");
        }

        /// <summary>An element's attributes, looked up by local name.</summary>
        sealed class AttributeSet : Java.Lang.Object, IAttributeSet
        {
            readonly XElement _element;

            public AttributeSet(XElement element)
            {
                _element = element;
            }

            /// <summary>
            /// The namespace argument is ignored: the first attribute with a matching local name
            /// wins, whatever its prefix.
            /// </summary>
            public string GetAttributeValue(string ns, string name) => _element.Attributes().FirstOrDefault(a => a.Name.LocalName == name)?.Value;
        }
    }
}

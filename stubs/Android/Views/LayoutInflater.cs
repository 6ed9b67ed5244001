// Stand-in for Android.Views.LayoutInflater: builds views from res/layout/<name>.xml beside the program, ids from the generated Resource class.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Util;
using Android.Widget;

namespace Android.Views
{
    public class LayoutInflater : Java.Lang.Object
    {
        static readonly XNamespace AndroidNs = "http://schemas.android.com/apk/res/android";
        static Type _resource;
        static readonly Dictionary<string, Type> _types = new Dictionary<string, Type>();

        protected LayoutInflater(Context context) { Context = context; }

        public Context Context { get; }

        public static LayoutInflater From(Context context) => new LayoutInflater(context);

        /// <summary>Inflates the layout whose id is in <c>Resource.Layout</c>; with a root the view is added to it and the root returned.</summary>
        public View Inflate(int resource, ViewGroup root)
        {
            var layouts = ResourceClass?.GetNestedType("Layout");
            var field = layouts?.GetFields(BindingFlags.Public | BindingFlags.Static).FirstOrDefault(f => f.GetValue(null) is int v && v == resource);
            // An id that is not in Resource.Layout throws InvalidOperationException in this stub,
            // unlike Android, which throws Resources.NotFoundException.
            if (field == null)
                throw new InvalidOperationException($"Resource ID #0x{resource:x} is no layout");
            var path = Path.Combine(AppContext.BaseDirectory, "res", "layout", field.Name + ".xml");
            var view = CreateView(XDocument.Load(path).Root, root);
            if (root == null)
                return view;
            root.AddView(view);
            return root;
        }

        View CreateView(XElement element, ViewGroup parent)
        {
            // Only view classes are built, so include and merge tags fail with "Error inflating
            // class", unlike Android, which expands them.
            var type = ViewType(element.Name.LocalName);
            var view = (View)Activator.CreateInstance(type, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DoNotWrapExceptions, null,
                new object[] { Context, new XmlAttributeSet(element) }, CultureInfo.InvariantCulture);

            var id = Attr(element, "id");
            if (id != null)
                view.Id = IdOf(id.Substring(id.IndexOf('/') + 1));
            var width = Dimension(Attr(element, "layout_width"));
            var height = Dimension(Attr(element, "layout_height"));
            var lp = parent != null ? parent.GenerateLayoutParams(width, height) : new ViewGroup.MarginLayoutParams(width, height);
            if (lp is LinearLayout.LayoutParams llp && Attr(element, "layout_weight") is string weight)
                llp.Weight = float.Parse(weight, CultureInfo.InvariantCulture);
            // Only width, height, weight, visibility and orientation are read; margins, padding
            // and gravity in the file are ignored, unlike Android.
            view.LayoutParameters = lp;
            view.Visibility = Attr(element, "visibility") switch
            {
                "gone" => ViewStates.Gone,
                "invisible" => ViewStates.Invisible,
                _ => ViewStates.Visible,
            };
            if (view is LinearLayout linear && Attr(element, "orientation") == "vertical")
                linear.Orientation = Orientation.Vertical;

            if (view is ViewGroup group)
            {
                foreach (var child in element.Elements())
                    group.AddView(CreateView(child, group));
            }
            return view;
        }

        static string Attr(XElement element, string name) => element.Attribute(AndroidNs + name)?.Value;

        int Dimension(string value)
        {
            // A missing layout_width or layout_height gives wrap_content in this stub, unlike
            // Android, which throws.
            if (value == null || value == "wrap_content")
                return ViewGroup.LayoutParams.WrapContent;
            if (value == "match_parent" || value == "fill_parent")
                return ViewGroup.LayoutParams.MatchParent;
            var metrics = Context?.Resources?.DisplayMetrics;
            var unit = value.TrimStart("0123456789.-".ToCharArray());
            var number = float.Parse(value.Substring(0, value.Length - unit.Length), CultureInfo.InvariantCulture);
            // pt, in and mm are read as plain pixels here, unlike Android, which converts them.
            var scale = unit switch
            {
                "dp" or "dip" => metrics?.Density ?? 1f,
                "sp" => metrics?.ScaledDensity ?? 1f,
                _ => 1f,
            };
            return (int)(number * scale + 0.5f);
        }

        static int IdOf(string name)
            => ResourceClass?.GetNestedType("Id")?.GetField(name, BindingFlags.Public | BindingFlags.Static)?.GetValue(null) is int id ? id : View.NoId;

        /// <summary>A framework tag by simple name (Android.Widget, Android.Views, Android.Webkit), anything else by full name in the loaded assemblies.</summary>
        static Type ViewType(string tag)
        {
            lock (_types)
            {
                if (_types.TryGetValue(tag, out var known))
                    return known;
                Type type = null;
                if (!tag.Contains('.'))
                {
                    var own = typeof(View).Assembly;
                    type = own.GetType("Android.Widget." + tag) ?? own.GetType("Android.Views." + tag) ?? own.GetType("Android.Webkit." + tag);
                }
                else
                {
                    foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
                    {
                        type = asm.GetType(tag, false, true);
                        if (type != null)
                            break;
                    }
                }
                if (type == null || !typeof(View).IsAssignableFrom(type))
                    throw new InvalidOperationException("Error inflating class " + tag);
                _types[tag] = type;
                return type;
            }
        }

        /// <summary>The generated <c>Resource</c> class (nested <c>Layout</c> and <c>Id</c>); the app's <c>VelmeRix.Resource</c> first.</summary>
        static Type ResourceClass
        {
            get
            {
                if (_resource != null)
                    return _resource;
                var assemblies = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).ToArray();
                _resource = assemblies.Select(a => a.GetType("VelmeRix.Resource")).FirstOrDefault(t => t != null);
                if (_resource == null)
                {
                    foreach (var asm in assemblies)
                    {
                        Type[] types;
                        try { types = asm.GetTypes(); }
                        catch (ReflectionTypeLoadException ex) { types = ex.Types.Where(t => t != null).ToArray(); }
                        _resource = types.FirstOrDefault(t => t.Name == "Resource" && t.DeclaringType == null && t.GetNestedType("Layout") != null);
                        if (_resource != null)
                            break;
                    }
                }
                return _resource;
            }
        }

        /// <summary>The attributes of one layout element.</summary>
        sealed class XmlAttributeSet : Java.Lang.Object, IAttributeSet
        {
            readonly XAttribute[] _attributes;

            public XmlAttributeSet(XElement element) { _attributes = element.Attributes().Where(a => !a.IsNamespaceDeclaration).ToArray(); }

            public int AttributeCount => _attributes.Length;
            public string GetAttributeName(int index) => _attributes[index].Name.LocalName;
            public string GetAttributeValue(int index) => _attributes[index].Value;
            public string GetAttributeValue(string namespaceUri, string name)
                => _attributes.FirstOrDefault(a => a.Name.LocalName == name && (namespaceUri == null || a.Name.NamespaceName == namespaceUri))?.Value;
            public int GetAttributeIntValue(string namespaceUri, string attribute, int defaultValue)
                => int.TryParse(GetAttributeValue(namespaceUri, attribute), NumberStyles.Integer, CultureInfo.InvariantCulture, out var v) ? v : defaultValue;
            public bool GetAttributeBooleanValue(string namespaceUri, string attribute, bool defaultValue)
                => bool.TryParse(GetAttributeValue(namespaceUri, attribute), out var v) ? v : defaultValue;
        }
    }
}

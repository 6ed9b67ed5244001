/*
 * Declares three attributes that carry no data, each tagged with Android.Runtime.Annotation naming
 * a flexbox Java annotation, so C# members can be marked with that annotation.
 */
namespace Com.Google.Android.Flexbox
{
	/// <summary>
	/// The class has only a parameterless constructor and no properties, so applying it marks a
	/// target but passes no values.
	/// </summary>
	[global::Android.Runtime.Annotation ("com.google.android.flexbox.AlignContent")]
	public class AlignContentAttribute : global::System.Attribute
	{
		public AlignContentAttribute () {}
	}
}
namespace Com.Google.Android.Flexbox
{
	[global::Android.Runtime.Annotation ("com.google.android.flexbox.AlignItems")]
	public class AlignItemsAttribute : global::System.Attribute
	{
		public AlignItemsAttribute () {}
	}
}
namespace Com.Google.Android.Flexbox
{
	[global::Android.Runtime.Annotation ("com.google.android.flexbox.AlignSelf")]
	public class AlignSelfAttribute : global::System.Attribute
	{
		public AlignSelfAttribute () {}
	}
}

/*
 * A managed attribute for the Java annotation com.google.android.flexbox.FlexDirection; it carries
 * no values.
 */
using System;
using Android.Runtime;

namespace Com.Google.Android.Flexbox
{
	[global::Android.Runtime.AnnotationAttribute ("com.google.android.flexbox.FlexDirection")]
	public class FlexDirectionAttribute : global::System.Attribute {

		
		public FlexDirectionAttribute ()
		{
		}

	}
}

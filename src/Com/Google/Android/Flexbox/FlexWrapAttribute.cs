/*
 * A managed attribute for the Java annotation com.google.android.flexbox.FlexWrap; it has no
 * members.
 */
using System;
using Android.Runtime;

namespace Com.Google.Android.Flexbox
{
	[global::Android.Runtime.AnnotationAttribute ("com.google.android.flexbox.FlexWrap")]
	public class FlexWrapAttribute : global::System.Attribute {

		
		public FlexWrapAttribute ()
		{
		}
	}
}

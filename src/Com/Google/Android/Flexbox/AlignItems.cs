/*
 * Holds the five align-items values, 0 through 4, as integer constants on an obsolete abstract
 * class whose Obsolete attributes point callers to IAlignItems.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Google.Android.Flexbox
{
	[global::Android.Runtime.Register ("mono/internal/com/google/android/flexbox/AlignItems", DoNotGenerateAcw=true)]
	[global::System.Obsolete ("Use the 'Com.Google.Android.Flexbox.IAlignItems' type. This class will be removed in a future release.")]
	public abstract class AlignItems : global::Java.Lang.Object {
		/// <summary>
		/// Register names the matching Java field for each constant. Because these are const, the
		/// numbers are fixed into calling code when that code is built.
		/// </summary>
		[global::System.Obsolete ("Use 'Com.Google.Android.Flexbox.IAlignItems.FlexStart'. This class will be removed in a future release.")]
		[global::Android.Runtime.Register ("FLEX_START")]
		public const int FlexStart = (int) 0;
		[global::System.Obsolete ("Use 'Com.Google.Android.Flexbox.IAlignItems.FlexEnd'. This class will be removed in a future release.")]
		[global::Android.Runtime.Register ("FLEX_END")]
		public const int FlexEnd = (int) 1;
		[global::System.Obsolete ("Use 'Com.Google.Android.Flexbox.IAlignItems.Center'. This class will be removed in a future release.")]
		[global::Android.Runtime.Register ("CENTER")]
		public const int Center = (int) 2;
		[global::System.Obsolete ("Use 'Com.Google.Android.Flexbox.IAlignItems.Baseline'. This class will be removed in a future release.")]
		[global::Android.Runtime.Register ("BASELINE")]
		public const int Baseline = (int) 3;
		[global::System.Obsolete ("Use 'Com.Google.Android.Flexbox.IAlignItems.Stretch'. This class will be removed in a future release.")]
		[global::Android.Runtime.Register ("STRETCH")]
		public const int Stretch = (int) 4;

		/// <summary>
		/// The class is abstract and its constructor is internal, so code outside this assembly can
		/// neither create it nor subclass it.
		/// </summary>
		internal AlignItems ()
		{
		}
	}
}

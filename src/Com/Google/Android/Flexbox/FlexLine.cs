/*
 * Wraps a Java FlexLine object and exposes its seven getters as read-only C# properties. Each
 * property getter runs the Java method through the shared _members table, by name and JNI
 * signature, using virtual dispatch. The properties are virtual, so each one also has a static n_
 * callback that lets Java reach a managed override: the callback finds the managed peer, reads the
 * property and returns the value. The Register attribute on each getter names the handler method
 * that builds the callback delegate on first use and caches it in a static field.
 */
using Android.Runtime;
using Java.Interop;
using System;

namespace Com.Google.Android.Flexbox
{
	/// <summary>
	/// Maps this class to the Java type com/google/android/flexbox/FlexLine, and
	/// DoNotGenerateAcw=true means no Java wrapper class is emitted for it.
	/// </summary>
	[global::Android.Runtime.Register ("com/google/android/flexbox/FlexLine", DoNotGenerateAcw=true)]
	public class FlexLine : global::Java.Lang.Object {
		/// <summary>
		/// A single table for the Java type, shared by every property call and by the class and
		/// type lookups below.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/google/android/flexbox/FlexLine", typeof (FlexLine));


		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// The JNI handle of the FlexLine Java class; ThresholdClass returns the same handle.
		/// </summary>
		internal static IntPtr class_ref {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		/// <summary>
		/// The only constructor is protected and takes an existing Java reference. Its transfer
		/// argument decides whether this wrapper takes over that reference.
		/// </summary>
		protected FlexLine (IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base (javaReference, transfer) {}

		/// <summary>
		/// Stays null until GetGetCrossSizeHandler first runs.
		/// </summary>
		static Delegate? cb_getCrossSize_GetCrossSize_I;
		[global::System.Diagnostics.DebuggerDisableUserUnhandledExceptions]
		static int n_GetCrossSize (IntPtr jnienv, IntPtr native__this)
		{
			// When the marshal environment can't be entered, Java receives 0.
			if (!JniEnvironment.BeginMarshalMethod (jnienv, out var __envp, out var __runtime)) return default (int);
			try {
				// DoNotTransfer is used because the handle stays owned by the Java caller.
				var __this = global::Java.Lang.Object.GetObject<global::Com.Google.Android.Flexbox.FlexLine> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				// Reads through the virtual property, so an override in a managed subclass
				// supplies the value.
				int __ret = __this.CrossSize;
				return __ret;
			} catch (Exception __e) {
				// The exception is passed to the runtime instead of crossing into Java, and 0 is
				// returned.
				__runtime.OnUserUnhandledException (ref __envp, __e);
				return default (int);
			} finally {
				// Runs after both the normal return and the catch path, closing what
				// BeginMarshalMethod opened.
				JniEnvironment.EndMarshalMethod (ref __envp);
			}
		}

		/// <summary>
		/// This method is named as a string in the Register attribute on CrossSize's getter. It
		/// builds the delegate once and returns the cached one after that.
		/// </summary>
		static Delegate GetGetCrossSizeHandler ()
		{
			// This is a check followed by an assignment on a static field, with no lock. If two
			// threads race here, each may build a delegate, but both wrap the same n_GetCrossSize.
			if (cb_getCrossSize_GetCrossSize_I is null)
				cb_getCrossSize_GetCrossSize_I = new _JniMarshal_PP_I (n_GetCrossSize);
			return cb_getCrossSize_GetCrossSize_I;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.flexbox']/class[@name='FlexLine']/method[@name='getCrossSize' and count(parameter)=0]"
		public virtual unsafe int CrossSize {
			// Links Java's getCrossSize, whose signature "()I" means no arguments and an int
			// result, to this getter and to the handler that supplies its callback.
			[global::Android.Runtime.Register ("getCrossSize", "()I", "GetGetCrossSizeHandler")]
			get {
				const string __id = "getCrossSize.()I";
				// Uses a virtual invoke, so an override in a Java subclass runs. The null argument
				// list matches a method that takes no arguments.
				return _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, null);
			}
		}

		static Delegate? cb_getFirstIndex_GetFirstIndex_I;
		[global::System.Diagnostics.DebuggerDisableUserUnhandledExceptions]
		static int n_GetFirstIndex (IntPtr jnienv, IntPtr native__this)
		{
			if (!JniEnvironment.BeginMarshalMethod (jnienv, out var __envp, out var __runtime)) return default (int);
			try {
				var __this = global::Java.Lang.Object.GetObject<global::Com.Google.Android.Flexbox.FlexLine> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				int __ret = __this.FirstIndex;
				return __ret;
			} catch (Exception __e) {
				__runtime.OnUserUnhandledException (ref __envp, __e);
				return default (int);
			} finally {
				JniEnvironment.EndMarshalMethod (ref __envp);
			}
		}

		/// <summary>
		/// Each later property repeats CrossSize's parts: a cached callback field, an n_ callback,
		/// a handler getter and a getter that invokes Java.
		/// </summary>
		static Delegate GetGetFirstIndexHandler ()
		{
			if (cb_getFirstIndex_GetFirstIndex_I is null)
				cb_getFirstIndex_GetFirstIndex_I = new _JniMarshal_PP_I (n_GetFirstIndex);
			return cb_getFirstIndex_GetFirstIndex_I;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.flexbox']/class[@name='FlexLine']/method[@name='getFirstIndex' and count(parameter)=0]"
		public virtual unsafe int FirstIndex {
			[global::Android.Runtime.Register ("getFirstIndex", "()I", "GetGetFirstIndexHandler")]
			get {
				const string __id = "getFirstIndex.()I";
				return _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, null);
			}
		}

		static Delegate? cb_getItemCount_GetItemCount_I;
		[global::System.Diagnostics.DebuggerDisableUserUnhandledExceptions]
		static int n_GetItemCount (IntPtr jnienv, IntPtr native__this)
		{
			// Returns 0 when the environment can't be entered, which is the same value Java
			// receives after an exception.
			if (!JniEnvironment.BeginMarshalMethod (jnienv, out var __envp, out var __runtime)) return default (int);
			try {
				var __this = global::Java.Lang.Object.GetObject<global::Com.Google.Android.Flexbox.FlexLine> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				int __ret = __this.ItemCount;
				return __ret;
			} catch (Exception __e) {
				__runtime.OnUserUnhandledException (ref __envp, __e);
				return default (int);
			} finally {
				JniEnvironment.EndMarshalMethod (ref __envp);
			}
		}

		static Delegate GetGetItemCountHandler ()
		{
			if (cb_getItemCount_GetItemCount_I is null)
				cb_getItemCount_GetItemCount_I = new _JniMarshal_PP_I (n_GetItemCount);
			return cb_getItemCount_GetItemCount_I;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.flexbox']/class[@name='FlexLine']/method[@name='getItemCount' and count(parameter)=0]"
		public virtual unsafe int ItemCount {
			[global::Android.Runtime.Register ("getItemCount", "()I", "GetGetItemCountHandler")]
			get {
				const string __id = "getItemCount.()I";
				return _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, null);
			}
		}

		static Delegate? cb_getItemCountNotGone_GetItemCountNotGone_I;
		[global::System.Diagnostics.DebuggerDisableUserUnhandledExceptions]
		static int n_GetItemCountNotGone (IntPtr jnienv, IntPtr native__this)
		{
			if (!JniEnvironment.BeginMarshalMethod (jnienv, out var __envp, out var __runtime)) return default (int);
			try {
				var __this = global::Java.Lang.Object.GetObject<global::Com.Google.Android.Flexbox.FlexLine> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				int __ret = __this.ItemCountNotGone;
				return __ret;
			} catch (Exception __e) {
				__runtime.OnUserUnhandledException (ref __envp, __e);
				return default (int);
			} finally {
				JniEnvironment.EndMarshalMethod (ref __envp);
			}
		}

		static Delegate GetGetItemCountNotGoneHandler ()
		{
			if (cb_getItemCountNotGone_GetItemCountNotGone_I is null)
				cb_getItemCountNotGone_GetItemCountNotGone_I = new _JniMarshal_PP_I (n_GetItemCountNotGone);
			return cb_getItemCountNotGone_GetItemCountNotGone_I;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.flexbox']/class[@name='FlexLine']/method[@name='getItemCountNotGone' and count(parameter)=0]"
		public virtual unsafe int ItemCountNotGone {
			[global::Android.Runtime.Register ("getItemCountNotGone", "()I", "GetGetItemCountNotGoneHandler")]
			get {
				const string __id = "getItemCountNotGone.()I";
				return _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, null);
			}
		}

		static Delegate? cb_getMainSize_GetMainSize_I;
		[global::System.Diagnostics.DebuggerDisableUserUnhandledExceptions]
		static int n_GetMainSize (IntPtr jnienv, IntPtr native__this)
		{
			if (!JniEnvironment.BeginMarshalMethod (jnienv, out var __envp, out var __runtime)) return default (int);
			try {
				var __this = global::Java.Lang.Object.GetObject<global::Com.Google.Android.Flexbox.FlexLine> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				int __ret = __this.MainSize;
				return __ret;
			} catch (Exception __e) {
				__runtime.OnUserUnhandledException (ref __envp, __e);
				return default (int);
			} finally {
				JniEnvironment.EndMarshalMethod (ref __envp);
			}
		}

		static Delegate GetGetMainSizeHandler ()
		{
			if (cb_getMainSize_GetMainSize_I is null)
				cb_getMainSize_GetMainSize_I = new _JniMarshal_PP_I (n_GetMainSize);
			return cb_getMainSize_GetMainSize_I;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.flexbox']/class[@name='FlexLine']/method[@name='getMainSize' and count(parameter)=0]"
		public virtual unsafe int MainSize {
			[global::Android.Runtime.Register ("getMainSize", "()I", "GetGetMainSizeHandler")]
			get {
				const string __id = "getMainSize.()I";
				// Like the other int properties, this returns the Java int unchanged, with no
				// conversion.
				return _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, null);
			}
		}

		/// <summary>
		/// TotalFlexGrow and TotalFlexShrink return float, so their callbacks use the
		/// _JniMarshal_PP_F delegate type and return 0.0f on failure.
		/// </summary>
		static Delegate? cb_getTotalFlexGrow_GetTotalFlexGrow_F;
		[global::System.Diagnostics.DebuggerDisableUserUnhandledExceptions]
		static float n_GetTotalFlexGrow (IntPtr jnienv, IntPtr native__this)
		{
			if (!JniEnvironment.BeginMarshalMethod (jnienv, out var __envp, out var __runtime)) return default (float);
			try {
				var __this = global::Java.Lang.Object.GetObject<global::Com.Google.Android.Flexbox.FlexLine> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				float __ret = __this.TotalFlexGrow;
				return __ret;
			} catch (Exception __e) {
				__runtime.OnUserUnhandledException (ref __envp, __e);
				return default (float);
			} finally {
				JniEnvironment.EndMarshalMethod (ref __envp);
			}
		}

		static Delegate GetGetTotalFlexGrowHandler ()
		{
			if (cb_getTotalFlexGrow_GetTotalFlexGrow_F is null)
				cb_getTotalFlexGrow_GetTotalFlexGrow_F = new _JniMarshal_PP_F (n_GetTotalFlexGrow);
			return cb_getTotalFlexGrow_GetTotalFlexGrow_F;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.flexbox']/class[@name='FlexLine']/method[@name='getTotalFlexGrow' and count(parameter)=0]"
		public virtual unsafe float TotalFlexGrow {
			// The "F" at the end of the signature marks a float result, which matches
			// InvokeVirtualSingleMethod below.
			[global::Android.Runtime.Register ("getTotalFlexGrow", "()F", "GetGetTotalFlexGrowHandler")]
			get {
				const string __id = "getTotalFlexGrow.()F";
				// Single is the .NET name for a 32-bit float, the same width as Java's float, so
				// the value needs no conversion.
				return _members.InstanceMethods.InvokeVirtualSingleMethod (__id, this, null);
			}
		}

		static Delegate? cb_getTotalFlexShrink_GetTotalFlexShrink_F;
		[global::System.Diagnostics.DebuggerDisableUserUnhandledExceptions]
		static float n_GetTotalFlexShrink (IntPtr jnienv, IntPtr native__this)
		{
			if (!JniEnvironment.BeginMarshalMethod (jnienv, out var __envp, out var __runtime)) return default (float);
			try {
				var __this = global::Java.Lang.Object.GetObject<global::Com.Google.Android.Flexbox.FlexLine> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				float __ret = __this.TotalFlexShrink;
				return __ret;
			} catch (Exception __e) {
				__runtime.OnUserUnhandledException (ref __envp, __e);
				// 0.0f is returned here if reading the property throws.
				return default (float);
			} finally {
				JniEnvironment.EndMarshalMethod (ref __envp);
			}
		}

		static Delegate GetGetTotalFlexShrinkHandler ()
		{
			if (cb_getTotalFlexShrink_GetTotalFlexShrink_F is null)
				cb_getTotalFlexShrink_GetTotalFlexShrink_F = new _JniMarshal_PP_F (n_GetTotalFlexShrink);
			return cb_getTotalFlexShrink_GetTotalFlexShrink_F;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.flexbox']/class[@name='FlexLine']/method[@name='getTotalFlexShrink' and count(parameter)=0]"
		public virtual unsafe float TotalFlexShrink {
			[global::Android.Runtime.Register ("getTotalFlexShrink", "()F", "GetGetTotalFlexShrinkHandler")]
			get {
				const string __id = "getTotalFlexShrink.()F";
				// Passes null for the argument list because getTotalFlexShrink takes no arguments.
				return _members.InstanceMethods.InvokeVirtualSingleMethod (__id, this, null);
			}
		}

	}
}

/*
 * Gives managed code two views of the flexbox align-self setting. The obsolete abstract class
 * holds only integer constants, -1 (Auto) through 4 (Stretch). Its Obsolete attributes set error
 * to false, so using them raises warnings rather than errors. The invoker wraps a Java object that
 * implements the Java AlignSelf annotation interface. Its public methods find a
 * java.lang.annotation.Annotation method by name and signature and call it on the wrapped
 * reference. The n_ methods run the other way: they take a JNI call and forward it to a managed
 * IAlignSelf. Each Get…Handler method builds the delegate for one n_ method once, caches it in a
 * static field and returns that instance from then on.
 */
using System;
using System.Text;
using Android.Runtime;

namespace Com.Google.Android.Flexbox {
	/// <java-name>
	/// com/google/android/flexbox/AlignSelf
	/// </java-name>
	[global::Android.Runtime.Register ("mono/internal/com/google/android/flexbox/AlignSelf", DoNotGenerateAcw=true)]
	[global::System.Obsolete ("Use the 'Com.Google.Android.Flexbox.IAlignSelf' type. This class will be removed in a future release.", error: false)]
	public abstract class AlignSelf : global::Java.Lang.Object {

		// Metadata.xml XPath field reference: path="/api/package[@name='com.google.android.flexbox']/interface[@name='AlignSelf']/field[@name='AUTO']"
		[Register ("AUTO")]
		[global::System.Obsolete ("Use 'Com.Google.Android.Flexbox.IAlignSelf.Auto'. This class will be removed in a future release.", error: false)]
		public const int Auto = (int) -1;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.google.android.flexbox']/interface[@name='AlignSelf']/field[@name='BASELINE']"
		[Register ("BASELINE")]
		[global::System.Obsolete ("Use 'Com.Google.Android.Flexbox.IAlignSelf.Baseline'. This class will be removed in a future release.", error: false)]
		public const int Baseline = (int) 3;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.google.android.flexbox']/interface[@name='AlignSelf']/field[@name='CENTER']"
		[Register ("CENTER")]
		[global::System.Obsolete ("Use 'Com.Google.Android.Flexbox.IAlignSelf.Center'. This class will be removed in a future release.", error: false)]
		public const int Center = (int) 2;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.google.android.flexbox']/interface[@name='AlignSelf']/field[@name='FLEX_END']"
		[Register ("FLEX_END")]
		[global::System.Obsolete ("Use 'Com.Google.Android.Flexbox.IAlignSelf.FlexEnd'. This class will be removed in a future release.", error: false)]
		public const int FlexEnd = (int) 1;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.google.android.flexbox']/interface[@name='AlignSelf']/field[@name='FLEX_START']"
		[Register ("FLEX_START")]
		[global::System.Obsolete ("Use 'Com.Google.Android.Flexbox.IAlignSelf.FlexStart'. This class will be removed in a future release.", error: false)]
		public const int FlexStart = (int) 0;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.google.android.flexbox']/interface[@name='AlignSelf']/field[@name='STRETCH']"
		[Register ("STRETCH")]
		[global::System.Obsolete ("Use 'Com.Google.Android.Flexbox.IAlignSelf.Stretch'. This class will be removed in a future release.", error: false)]
		public const int Stretch = (int) 4;

		/// <summary>
		/// The class's only constructor is internal, so only code in this assembly can derive from
		/// it. The constants need no instance because const members are read through the type name.
		/// </summary>
		internal AlignSelf () {}
	}

	/// <summary>
	/// Ties the invoker to the Java type com/google/android/flexbox/AlignSelf. DoNotGenerateAcw
	/// means no Java callable wrapper is produced, and the only constructor takes an existing JNI
	/// handle.
	/// </summary>
	[global::Android.Runtime.Register ("com/google/android/flexbox/AlignSelf", DoNotGenerateAcw=true)]
	internal class IAlignSelfInvoker : global::Java.Lang.Object, IAlignSelf {

		/// <summary>
		/// java_class_ref, JniPeerMembers, ThresholdClass and ThresholdType all read the one
		/// AlignSelf peer-member table, so the class handle and managed peer type they report
		/// agree.
		/// </summary>
		static IntPtr java_class_ref {
			get { return _members_com_google_android_flexbox_AlignSelf.JniPeerType.PeerReference.Handle; }
		}

		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members_com_google_android_flexbox_AlignSelf; }
		}

		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		protected override IntPtr ThresholdClass {
			get { return _members_com_google_android_flexbox_AlignSelf.JniPeerType.PeerReference.Handle; }
		}

		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		protected override global::System.Type ThresholdType {
			get { return _members_com_google_android_flexbox_AlignSelf.ManagedPeerType; }
		}

		/// <summary>
		/// Wraps an existing JNI reference. The transfer argument states whether this wrapper takes
		/// ownership of handle or leaves it with the caller.
		/// </summary>
		public IAlignSelfInvoker (IntPtr handle, global::Android.Runtime.JniHandleOwnership transfer) : base (handle, transfer)
		{
		}

	/// <summary>
	/// Creates the n_AnnotationType delegate on the first request only. The static field then keeps
	/// that instance reachable, so a native pointer to it stays valid.
	/// </summary>
	static Delegate GetAnnotationTypeHandler ()
	{
		if (cb_annotationType_AnnotationType_Ljava_lang_Class_ == null)
			cb_annotationType_AnnotationType_Ljava_lang_Class_ = new _JniMarshal_PP_L (n_AnnotationType);
		return cb_annotationType_AnnotationType_Ljava_lang_Class_;
	}

	[System.Diagnostics.DebuggerDisableUserUnhandledExceptions]
	static IntPtr n_AnnotationType (IntPtr jnienv, IntPtr native__this)
	{
		// If marshalling cannot begin, Java receives a null reference and no managed code runs.
		if (!global::Java.Interop.JniEnvironment.BeginMarshalMethod (jnienv, out var __envp, out var __r))
			return IntPtr.Zero;

		try {
			// DoNotTransfer is used because native__this belongs to the Java caller, and the
			// wrapper obtained here must not release it.
			var __this = global::Java.Lang.Object.GetObject<Com.Google.Android.Flexbox.IAlignSelf> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)!;
			// ToLocalJniHandle hands back a fresh local reference to the Class, which becomes the
			// JNI return value.
			return global::Android.Runtime.JNIEnv.ToLocalJniHandle (__this.AnnotationType ());
		} catch (global::System.Exception __e) {
			// An exception must not cross the JNI boundary, so it is reported to the marshalling
			// runtime and Java gets null instead.
			__r.OnUserUnhandledException (ref __envp, __e);
			return IntPtr.Zero;
		} finally {
			// Runs in finally, so the scope opened by BeginMarshalMethod is closed on both normal
			// and exceptional exits.
			global::Java.Interop.JniEnvironment.EndMarshalMethod (ref __envp);
		}
	}

	/// <summary>
	/// The id joins the JNI method name and descriptor with a dot; ()Ljava/lang/Class; means no
	/// arguments and a Class result. InvokeAbstractObjectMethod dispatches on the wrapped object
	/// and returns a local reference. TransferLocalRef hands that reference to the new Class
	/// wrapper to own.
	/// </summary>
	public unsafe global::Java.Lang.Class AnnotationType ()
	{
		const string __id = "annotationType.()Ljava/lang/Class;";
		var __rm = _members_java_lang_annotation_Annotation.InstanceMethods.InvokeAbstractObjectMethod (__id, this, null);
		return global::Java.Lang.Object.GetObject<global::Java.Lang.Class> (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef)!;
	}

	static Delegate GetEquals_Ljava_lang_Object_Handler ()
	{
		if (cb_equals_Equals_Ljava_lang_Object__Z == null)
			cb_equals_Equals_Ljava_lang_Object__Z = new _JniMarshal_PPL_B (n_Equals_Ljava_lang_Object_);
		return cb_equals_Equals_Ljava_lang_Object__Z;
	}

	/// <summary>
	/// The sbyte stands for a JNI jboolean: 1 means true and 0 means false. A refused Begin or a
	/// caught exception also yields 0, so Java sees such failures as "not equal".
	/// </summary>
	[System.Diagnostics.DebuggerDisableUserUnhandledExceptions]
	static sbyte n_Equals_Ljava_lang_Object_ (IntPtr jnienv, IntPtr native__this, IntPtr native_obj)
	{
		if (!global::Java.Interop.JniEnvironment.BeginMarshalMethod (jnienv, out var __envp, out var __r))
			return 0;

		try {
			var __this = global::Java.Lang.Object.GetObject<Com.Google.Android.Flexbox.IAlignSelf> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)!;
			var obj = global::Java.Lang.Object.GetObject<global::Java.Lang.Object> (native_obj, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			bool __ret = __this.Equals (obj);
			return (sbyte) (__ret ? 1 : 0);
		} catch (global::System.Exception __e) {
			__r.OnUserUnhandledException (ref __envp, __e);
			return 0;
		} finally {
			global::Java.Interop.JniEnvironment.EndMarshalMethod (ref __envp);
		}
	}

	/// <summary>
	/// A null obj is sent as IntPtr.Zero, the JNI null reference, and one stack-allocated slot
	/// holds the single argument. For example, Equals(null) calls Java equals with a null argument
	/// and returns whatever the Java object answers.
	/// </summary>
	public unsafe bool Equals (global::Java.Lang.Object? obj)
	{
		const string __id = "equals.(Ljava/lang/Object;)Z";
		try {
			var __args = stackalloc global::Java.Interop.JniArgumentValue [1];
			__args [0] = new global::Java.Interop.JniArgumentValue ((obj == null) ? IntPtr.Zero : ((global::Java.Lang.Object) obj).Handle);
			var __rm = _members_java_lang_annotation_Annotation.InstanceMethods.InvokeAbstractBooleanMethod (__id, this, __args);
			return __rm;
		} finally {
			// Keeps obj reachable until the JNI call returns, so its handle cannot be released
			// while Java still uses it.
			global::System.GC.KeepAlive (obj);
		}
	}

	static Delegate GetGetHashCodeHandler ()
	{
		if (cb_hashCode_GetHashCode_I == null)
			cb_hashCode_GetHashCode_I = new _JniMarshal_PP_I (n_GetHashCode);
		return cb_hashCode_GetHashCode_I;
	}

	/// <summary>
	/// A failure here returns 0, which Java cannot tell apart from a genuine hash code of 0.
	/// </summary>
	[System.Diagnostics.DebuggerDisableUserUnhandledExceptions]
	static int n_GetHashCode (IntPtr jnienv, IntPtr native__this)
	{
		if (!global::Java.Interop.JniEnvironment.BeginMarshalMethod (jnienv, out var __envp, out var __r))
			return 0;

		try {
			var __this = global::Java.Lang.Object.GetObject<Com.Google.Android.Flexbox.IAlignSelf> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)!;
			return __this.GetHashCode ();
		} catch (global::System.Exception __e) {
			__r.OnUserUnhandledException (ref __envp, __e);
			return 0;
		} finally {
			global::Java.Interop.JniEnvironment.EndMarshalMethod (ref __envp);
		}
	}

	public unsafe int GetHashCode ()
	{
		const string __id = "hashCode.()I";
		var __rm = _members_java_lang_annotation_Annotation.InstanceMethods.InvokeAbstractInt32Method (__id, this, null);
		return __rm;
	}

	static Delegate GetToStringHandler ()
	{
		if (cb_toString_ToString_Ljava_lang_String_ == null)
			cb_toString_ToString_Ljava_lang_String_ = new _JniMarshal_PP_L (n_ToString);
		return cb_toString_ToString_Ljava_lang_String_;
	}

	/// <summary>
	/// NewString copies the managed ToString result into a new Java string and returns that local
	/// reference; on failure Java gets null.
	/// </summary>
	[System.Diagnostics.DebuggerDisableUserUnhandledExceptions]
	static IntPtr n_ToString (IntPtr jnienv, IntPtr native__this)
	{
		if (!global::Java.Interop.JniEnvironment.BeginMarshalMethod (jnienv, out var __envp, out var __r))
			return IntPtr.Zero;

		try {
			var __this = global::Java.Lang.Object.GetObject<Com.Google.Android.Flexbox.IAlignSelf> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)!;
			return global::Android.Runtime.JNIEnv.NewString (__this.ToString ());
		} catch (global::System.Exception __e) {
			__r.OnUserUnhandledException (ref __envp, __e);
			return IntPtr.Zero;
		} finally {
			global::Java.Interop.JniEnvironment.EndMarshalMethod (ref __envp);
		}
	}

	/// <summary>
	/// GetString copies the returned Java string into a .NET string, and with TransferLocalRef it
	/// also releases the call's local reference.
	/// </summary>
	public unsafe string ToString ()
	{
		const string __id = "toString.()Ljava/lang/String;";
		var __rm = _members_java_lang_annotation_Annotation.InstanceMethods.InvokeAbstractObjectMethod (__id, this, null);
		return global::Android.Runtime.JNIEnv.GetString (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef)!;
	}

		/// <summary>
		/// Each peer-member table pairs a JNI type name with this invoker type. The AlignSelf table
		/// gives class identity. The Annotation table serves all four outgoing calls, because
		/// annotationType, equals, hashCode and toString are declared on
		/// java.lang.annotation.Annotation.
		/// </summary>
		static readonly Java.Interop.JniPeerMembers _members_Android_Runtime_IJavaObject =
			new global::Android.Runtime.XAPeerMembers ("Android/Runtime/IJavaObject", typeof (IAlignSelfInvoker));
		static readonly Java.Interop.JniPeerMembers _members_com_google_android_flexbox_AlignSelf =
			new global::Android.Runtime.XAPeerMembers ("com/google/android/flexbox/AlignSelf", typeof (IAlignSelfInvoker));
		static readonly Java.Interop.JniPeerMembers _members_Java_Interop_IJavaPeerable =
			new global::Android.Runtime.XAPeerMembers ("Java/Interop/IJavaPeerable", typeof (IAlignSelfInvoker));
		static readonly Java.Interop.JniPeerMembers _members_java_lang_annotation_Annotation =
			new global::Android.Runtime.XAPeerMembers ("java/lang/annotation/Annotation", typeof (IAlignSelfInvoker));
		static readonly Java.Interop.JniPeerMembers _members_System_IDisposable =
			new global::Android.Runtime.XAPeerMembers ("System/IDisposable", typeof (IAlignSelfInvoker));
		/// <summary>
		/// The explicit IJavaPeerable members forward to Java.Lang.Object, so calls through the
		/// interface see the same identity hash, reference and unregistration as calls on the
		/// class.
		/// </summary>
		int global::Java.Interop.IJavaPeerable.JniIdentityHashCode {
			get { return base.JniIdentityHashCode; }
		}

		global::Java.Interop.JniObjectReference global::Java.Interop.IJavaPeerable.PeerReference {
			get { return base.PeerReference; }
		}

		void global::Java.Interop.IJavaPeerable.UnregisterFromRuntime ()
		{
			base.UnregisterFromRuntime ();
		}

#pragma warning disable 0169
		static Delegate? cb_annotationType_AnnotationType_Ljava_lang_Class_;
		static Delegate? cb_equals_Equals_Ljava_lang_Object__Z;
		static Delegate? cb_hashCode_GetHashCode_I;
		static Delegate? cb_toString_ToString_Ljava_lang_String_;
#pragma warning restore 0169
	}
}

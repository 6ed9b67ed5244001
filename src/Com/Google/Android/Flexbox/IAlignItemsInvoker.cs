/*
 * Holds only the invoker that lets a Java object implementing the flexbox AlignItems annotation
 * interface act as a managed IAlignItems. Managed calls to AnnotationType, Equals, GetHashCode and
 * ToString are forwarded through JNI using java.lang.annotation.Annotation method ids, and the
 * results are converted back into managed values. The n_ methods handle the reverse path, from a
 * JNI call into a managed IAlignItems, each bracketed by BeginMarshalMethod and EndMarshalMethod.
 * Their delegates are built lazily by the Get…Handler methods and cached in static fields.
 */
using System;
using System.Text;
using Android.Runtime;

namespace Com.Google.Android.Flexbox {
	/// <summary>
	/// Registers the invoker under com/google/android/flexbox/AlignItems without generating a Java
	/// wrapper class.
	/// </summary>
	[global::Android.Runtime.Register ("com/google/android/flexbox/AlignItems", DoNotGenerateAcw=true)]
	internal class IAlignItemsInvoker : global::Java.Lang.Object, IAlignItems {

		/// <summary>
		/// The class handle, JniPeerMembers and both threshold overrides come from the AlignItems
		/// table, so they name the same Java class.
		/// </summary>
		static IntPtr java_class_ref {
			get { return _members_com_google_android_flexbox_AlignItems.JniPeerType.PeerReference.Handle; }
		}

		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members_com_google_android_flexbox_AlignItems; }
		}

		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		protected override IntPtr ThresholdClass {
			get { return _members_com_google_android_flexbox_AlignItems.JniPeerType.PeerReference.Handle; }
		}

		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		protected override global::System.Type ThresholdType {
			get { return _members_com_google_android_flexbox_AlignItems.ManagedPeerType; }
		}

		/// <summary>
		/// Adopts or borrows the given JNI reference according to transfer.
		/// </summary>
		public IAlignItemsInvoker (IntPtr handle, global::Android.Runtime.JniHandleOwnership transfer) : base (handle, transfer)
		{
		}

	/// <summary>
	/// The delegate is built on the first call only; later calls get the cached one.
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
		// If marshalling does not start, the method returns null at once.
		if (!global::Java.Interop.JniEnvironment.BeginMarshalMethod (jnienv, out var __envp, out var __r))
			return IntPtr.Zero;

		try {
			// The receiver reference stays owned by Java, hence DoNotTransfer.
			var __this = global::Java.Lang.Object.GetObject<Com.Google.Android.Flexbox.IAlignItems> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)!;
			return global::Android.Runtime.JNIEnv.ToLocalJniHandle (__this.AnnotationType ());
		} catch (global::System.Exception __e) {
			// The exception cannot propagate into Java, so it is reported through the runtime and
			// replaced by a null result.
			__r.OnUserUnhandledException (ref __envp, __e);
			return IntPtr.Zero;
		} finally {
			global::Java.Interop.JniEnvironment.EndMarshalMethod (ref __envp);
		}
	}

	public unsafe global::Java.Lang.Class AnnotationType ()
	{
		const string __id = "annotationType.()Ljava/lang/Class;";
		var __rm = _members_java_lang_annotation_Annotation.InstanceMethods.InvokeAbstractObjectMethod (__id, this, null);
		// TransferLocalRef gives the Class wrapper ownership of the local reference returned by
		// the call.
		return global::Java.Lang.Object.GetObject<global::Java.Lang.Class> (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef)!;
	}

	static Delegate GetEquals_Ljava_lang_Object_Handler ()
	{
		if (cb_equals_Equals_Ljava_lang_Object__Z == null)
			cb_equals_Equals_Ljava_lang_Object__Z = new _JniMarshal_PPL_B (n_Equals_Ljava_lang_Object_);
		return cb_equals_Equals_Ljava_lang_Object__Z;
	}

	/// <summary>
	/// Maps true to 1 and false to 0 for the JNI boolean result; errors and a failed Begin give 0.
	/// </summary>
	[System.Diagnostics.DebuggerDisableUserUnhandledExceptions]
	static sbyte n_Equals_Ljava_lang_Object_ (IntPtr jnienv, IntPtr native__this, IntPtr native_obj)
	{
		if (!global::Java.Interop.JniEnvironment.BeginMarshalMethod (jnienv, out var __envp, out var __r))
			return 0;

		try {
			var __this = global::Java.Lang.Object.GetObject<Com.Google.Android.Flexbox.IAlignItems> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)!;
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
	/// A null obj becomes IntPtr.Zero, so Java receives null. KeepAlive in finally holds obj until
	/// the call returns.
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
	/// Errors and a failed Begin yield 0, which is also a valid hash value.
	/// </summary>
	[System.Diagnostics.DebuggerDisableUserUnhandledExceptions]
	static int n_GetHashCode (IntPtr jnienv, IntPtr native__this)
	{
		if (!global::Java.Interop.JniEnvironment.BeginMarshalMethod (jnienv, out var __envp, out var __r))
			return 0;

		try {
			var __this = global::Java.Lang.Object.GetObject<Com.Google.Android.Flexbox.IAlignItems> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)!;
			return __this.GetHashCode ();
		} catch (global::System.Exception __e) {
			__r.OnUserUnhandledException (ref __envp, __e);
			return 0;
		} finally {
			global::Java.Interop.JniEnvironment.EndMarshalMethod (ref __envp);
		}
	}

	/// <summary>
	/// hashCode() returns an int, so there is no reference to release.
	/// </summary>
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
	/// NewString allocates the Java string that is handed back to the caller; on failure the caller
	/// gets null.
	/// </summary>
	[System.Diagnostics.DebuggerDisableUserUnhandledExceptions]
	static IntPtr n_ToString (IntPtr jnienv, IntPtr native__this)
	{
		if (!global::Java.Interop.JniEnvironment.BeginMarshalMethod (jnienv, out var __envp, out var __r))
			return IntPtr.Zero;

		try {
			var __this = global::Java.Lang.Object.GetObject<Com.Google.Android.Flexbox.IAlignItems> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)!;
			return global::Android.Runtime.JNIEnv.NewString (__this.ToString ());
		} catch (global::System.Exception __e) {
			__r.OnUserUnhandledException (ref __envp, __e);
			return IntPtr.Zero;
		} finally {
			global::Java.Interop.JniEnvironment.EndMarshalMethod (ref __envp);
		}
	}

	public unsafe string ToString ()
	{
		const string __id = "toString.()Ljava/lang/String;";
		var __rm = _members_java_lang_annotation_Annotation.InstanceMethods.InvokeAbstractObjectMethod (__id, this, null);
		// Copies the Java string into managed memory and releases the local reference the call
		// returned.
		return global::Android.Runtime.JNIEnv.GetString (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef)!;
	}

		/// <summary>
		/// These peer tables are keyed by JNI type name. The AlignItems table identifies the class,
		/// and the Annotation table supplies the method ids for all four outgoing calls.
		/// </summary>
		static readonly Java.Interop.JniPeerMembers _members_Android_Runtime_IJavaObject =
			new global::Android.Runtime.XAPeerMembers ("Android/Runtime/IJavaObject", typeof (IAlignItemsInvoker));
		static readonly Java.Interop.JniPeerMembers _members_com_google_android_flexbox_AlignItems =
			new global::Android.Runtime.XAPeerMembers ("com/google/android/flexbox/AlignItems", typeof (IAlignItemsInvoker));
		static readonly Java.Interop.JniPeerMembers _members_Java_Interop_IJavaPeerable =
			new global::Android.Runtime.XAPeerMembers ("Java/Interop/IJavaPeerable", typeof (IAlignItemsInvoker));
		static readonly Java.Interop.JniPeerMembers _members_java_lang_annotation_Annotation =
			new global::Android.Runtime.XAPeerMembers ("java/lang/annotation/Annotation", typeof (IAlignItemsInvoker));
		static readonly Java.Interop.JniPeerMembers _members_System_IDisposable =
			new global::Android.Runtime.XAPeerMembers ("System/IDisposable", typeof (IAlignItemsInvoker));
		/// <summary>
		/// Forward to Java.Lang.Object, so the interface and the class agree on identity hash,
		/// reference and unregistration.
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
		/// <summary>
		/// Null until the matching handler is first requested, then filled once.
		/// </summary>
		static Delegate? cb_annotationType_AnnotationType_Ljava_lang_Class_;
		static Delegate? cb_equals_Equals_Ljava_lang_Object__Z;
		static Delegate? cb_hashCode_GetHashCode_I;
		static Delegate? cb_toString_ToString_Ljava_lang_String_;
#pragma warning restore 0169
	}
}

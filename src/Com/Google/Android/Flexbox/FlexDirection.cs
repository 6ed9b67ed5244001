/*
 * Pairs an obsolete constants class for flexbox direction (Row 0, RowReverse 1, Column 2,
 * ColumnReverse 3) with an invoker. The invoker lets a Java object that implements the Java
 * FlexDirection annotation interface be used as a managed IFlexDirection. Outgoing calls are
 * resolved through the java.lang.annotation.Annotation peer-member table by name and JNI
 * signature. Incoming n_ callbacks wrap the Java receiver, call the managed member and convert the
 * result back to a JNI value. The cached handler delegates and peer-member tables are static, so
 * every invoker instance shares them.
 */
using System;
using System.Text;
using Android.Runtime;

namespace Com.Google.Android.Flexbox {
	/// <java-name>
	/// com/google/android/flexbox/FlexDirection
	/// </java-name>
	[global::Android.Runtime.Register ("mono/internal/com/google/android/flexbox/FlexDirection", DoNotGenerateAcw=true)]
	[global::System.Obsolete ("Use the 'Com.Google.Android.Flexbox.IFlexDirection' type. This class will be removed in a future release.", error: false)]
	public abstract class FlexDirection : global::Java.Lang.Object {

		// Metadata.xml XPath field reference: path="/api/package[@name='com.google.android.flexbox']/interface[@name='FlexDirection']/field[@name='COLUMN']"
		[Register ("COLUMN")]
		[global::System.Obsolete ("Use 'Com.Google.Android.Flexbox.IFlexDirection.Column'. This class will be removed in a future release.", error: false)]
		public const int Column = (int) 2;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.google.android.flexbox']/interface[@name='FlexDirection']/field[@name='COLUMN_REVERSE']"
		[Register ("COLUMN_REVERSE")]
		[global::System.Obsolete ("Use 'Com.Google.Android.Flexbox.IFlexDirection.ColumnReverse'. This class will be removed in a future release.", error: false)]
		public const int ColumnReverse = (int) 3;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.google.android.flexbox']/interface[@name='FlexDirection']/field[@name='ROW']"
		[Register ("ROW")]
		[global::System.Obsolete ("Use 'Com.Google.Android.Flexbox.IFlexDirection.Row'. This class will be removed in a future release.", error: false)]
		public const int Row = (int) 0;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.google.android.flexbox']/interface[@name='FlexDirection']/field[@name='ROW_REVERSE']"
		[Register ("ROW_REVERSE")]
		[global::System.Obsolete ("Use 'Com.Google.Android.Flexbox.IFlexDirection.RowReverse'. This class will be removed in a future release.", error: false)]
		public const int RowReverse = (int) 1;

		/// <summary>
		/// The only constructor is internal, which keeps other assemblies from subclassing. The
		/// four constants are compile-time values, so code that reads them has the number copied in
		/// when it is compiled.
		/// </summary>
		internal FlexDirection () {}
	}

	/// <summary>
	/// Maps the invoker to com/google/android/flexbox/FlexDirection; DoNotGenerateAcw means no
	/// Java-side wrapper class is generated for it.
	/// </summary>
	[global::Android.Runtime.Register ("com/google/android/flexbox/FlexDirection", DoNotGenerateAcw=true)]
	internal class IFlexDirectionInvoker : global::Java.Lang.Object, IFlexDirection {

		/// <summary>
		/// This class handle and the JniPeerMembers, ThresholdClass and ThresholdType overrides
		/// below all come from the single FlexDirection table, which keeps them consistent.
		/// </summary>
		static IntPtr java_class_ref {
			get { return _members_com_google_android_flexbox_FlexDirection.JniPeerType.PeerReference.Handle; }
		}

		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members_com_google_android_flexbox_FlexDirection; }
		}

		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		protected override IntPtr ThresholdClass {
			get { return _members_com_google_android_flexbox_FlexDirection.JniPeerType.PeerReference.Handle; }
		}

		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		protected override global::System.Type ThresholdType {
			get { return _members_com_google_android_flexbox_FlexDirection.ManagedPeerType; }
		}

		/// <summary>
		/// handle must already refer to a Java object; transfer decides who releases that
		/// reference.
		/// </summary>
		public IFlexDirectionInvoker (IntPtr handle, global::Android.Runtime.JniHandleOwnership transfer) : base (handle, transfer)
		{
		}

	/// <summary>
	/// Creates the annotationType callback delegate lazily and reuses it later. The static field
	/// holds it so it is not garbage-collected while native code may still call it.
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
		// Every n_ method starts with this check: when marshalling cannot begin, it returns the
		// JNI default, here null, without reaching managed code.
		if (!global::Java.Interop.JniEnvironment.BeginMarshalMethod (jnienv, out var __envp, out var __r))
			return IntPtr.Zero;

		try {
			var __this = global::Java.Lang.Object.GetObject<Com.Google.Android.Flexbox.IFlexDirection> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)!;
			// Returns a new local reference to the Class, which the Java caller owns from then on.
			return global::Android.Runtime.JNIEnv.ToLocalJniHandle (__this.AnnotationType ());
		} catch (global::System.Exception __e) {
			// The exception is reported to the runtime rather than thrown across the native
			// boundary, and the method returns null.
			__r.OnUserUnhandledException (ref __envp, __e);
			return IntPtr.Zero;
		} finally {
			global::Java.Interop.JniEnvironment.EndMarshalMethod (ref __envp);
		}
	}

	/// <summary>
	/// Invokes annotationType() on the Java object and wraps the returned Class. The wrapper takes
	/// ownership of the local reference the call produced.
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
	/// Converts the managed bool into the 0/1 byte JNI uses for boolean. Errors and a refused Begin
	/// also come back as 0.
	/// </summary>
	[System.Diagnostics.DebuggerDisableUserUnhandledExceptions]
	static sbyte n_Equals_Ljava_lang_Object_ (IntPtr jnienv, IntPtr native__this, IntPtr native_obj)
	{
		if (!global::Java.Interop.JniEnvironment.BeginMarshalMethod (jnienv, out var __envp, out var __r))
			return 0;

		try {
			var __this = global::Java.Lang.Object.GetObject<Com.Google.Android.Flexbox.IFlexDirection> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)!;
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
	/// The single argument goes in a one-element stack buffer, with IntPtr.Zero standing for a null
	/// obj. When another wrapper is passed, its Handle is sent, and the Java implementation decides
	/// the result.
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
			// KeepAlive sits in finally after the call, so obj stays alive until Java has finished
			// with its handle.
			global::System.GC.KeepAlive (obj);
		}
	}

	/// <summary>
	/// Uses the same one-time delegate creation for the hashCode callback.
	/// </summary>
	static Delegate GetGetHashCodeHandler ()
	{
		if (cb_hashCode_GetHashCode_I == null)
			cb_hashCode_GetHashCode_I = new _JniMarshal_PP_I (n_GetHashCode);
		return cb_hashCode_GetHashCode_I;
	}

	/// <summary>
	/// On failure Java gets 0, a value a real hash could also have.
	/// </summary>
	[System.Diagnostics.DebuggerDisableUserUnhandledExceptions]
	static int n_GetHashCode (IntPtr jnienv, IntPtr native__this)
	{
		if (!global::Java.Interop.JniEnvironment.BeginMarshalMethod (jnienv, out var __envp, out var __r))
			return 0;

		try {
			var __this = global::Java.Lang.Object.GetObject<Com.Google.Android.Flexbox.IFlexDirection> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)!;
			return __this.GetHashCode ();
		} catch (global::System.Exception __e) {
			__r.OnUserUnhandledException (ref __envp, __e);
			return 0;
		} finally {
			global::Java.Interop.JniEnvironment.EndMarshalMethod (ref __envp);
		}
	}

	/// <summary>
	/// No reference handling is needed, because hashCode yields a primitive int directly.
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
	/// NewString turns the managed string into a new Java string for the caller; if anything fails,
	/// Java sees null instead.
	/// </summary>
	[System.Diagnostics.DebuggerDisableUserUnhandledExceptions]
	static IntPtr n_ToString (IntPtr jnienv, IntPtr native__this)
	{
		if (!global::Java.Interop.JniEnvironment.BeginMarshalMethod (jnienv, out var __envp, out var __r))
			return IntPtr.Zero;

		try {
			var __this = global::Java.Lang.Object.GetObject<Com.Google.Android.Flexbox.IFlexDirection> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)!;
			return global::Android.Runtime.JNIEnv.NewString (__this.ToString ());
		} catch (global::System.Exception __e) {
			__r.OnUserUnhandledException (ref __envp, __e);
			return IntPtr.Zero;
		} finally {
			global::Java.Interop.JniEnvironment.EndMarshalMethod (ref __envp);
		}
	}

	/// <summary>
	/// GetString reads the returned Java string into a .NET string and, because of
	/// TransferLocalRef, disposes of the local reference.
	/// </summary>
	public unsafe string ToString ()
	{
		const string __id = "toString.()Ljava/lang/String;";
		var __rm = _members_java_lang_annotation_Annotation.InstanceMethods.InvokeAbstractObjectMethod (__id, this, null);
		return global::Android.Runtime.JNIEnv.GetString (__rm.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef)!;
	}

		/// <summary>
		/// These static member tables are keyed by JNI type name and all created for this invoker
		/// type. The FlexDirection table serves class identity. The Annotation table serves every
		/// outgoing call, because those four methods belong to java.lang.annotation.Annotation.
		/// </summary>
		static readonly Java.Interop.JniPeerMembers _members_Android_Runtime_IJavaObject =
			new global::Android.Runtime.XAPeerMembers ("Android/Runtime/IJavaObject", typeof (IFlexDirectionInvoker));
		static readonly Java.Interop.JniPeerMembers _members_com_google_android_flexbox_FlexDirection =
			new global::Android.Runtime.XAPeerMembers ("com/google/android/flexbox/FlexDirection", typeof (IFlexDirectionInvoker));
		static readonly Java.Interop.JniPeerMembers _members_Java_Interop_IJavaPeerable =
			new global::Android.Runtime.XAPeerMembers ("Java/Interop/IJavaPeerable", typeof (IFlexDirectionInvoker));
		static readonly Java.Interop.JniPeerMembers _members_java_lang_annotation_Annotation =
			new global::Android.Runtime.XAPeerMembers ("java/lang/annotation/Annotation", typeof (IFlexDirectionInvoker));
		static readonly Java.Interop.JniPeerMembers _members_System_IDisposable =
			new global::Android.Runtime.XAPeerMembers ("System/IDisposable", typeof (IFlexDirectionInvoker));
		/// <summary>
		/// The explicit IJavaPeerable members defer to Java.Lang.Object, so the interface and class
		/// views of the peer stay identical.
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
		/// Each starts as null and is set once by its Get…Handler method.
		/// </summary>
		static Delegate? cb_annotationType_AnnotationType_Ljava_lang_Class_;
		static Delegate? cb_equals_Equals_Ljava_lang_Object__Z;
		static Delegate? cb_hashCode_GetHashCode_I;
		static Delegate? cb_toString_ToString_Ljava_lang_String_;
#pragma warning restore 0169
	}
}

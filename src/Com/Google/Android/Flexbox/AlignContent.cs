/*
 * Exposes the Java align-content values to C# in two ways: an obsolete abstract class holding six
 * integer constants, and an invoker class that presents a Java object as the IAlignContent
 * interface. Calls from C# on the invoker find the java.lang.annotation.Annotation method by name
 * and JNI signature and run it on the Java object. Calls arriving from Java go through static n_
 * callbacks, which find the managed peer, call the same interface method and turn the result into
 * a JNI value. Each callback delegate is built on first request by its Get…Handler method and then
 * cached in a static field.
 */
using Android.Runtime;
using Java.Interop;
using System;

namespace Com.Google.Android.Flexbox
{
	/// <summary>
	/// Register maps this class to the given Java type name, and DoNotGenerateAcw=true keeps the
	/// build from emitting a Java wrapper class for it.
	/// </summary>
	[global::Android.Runtime.Register ("mono/internal/com/google/android/flexbox/AlignContent", DoNotGenerateAcw=true)]
	[global::System.Obsolete ("Use the 'Com.Google.Android.Flexbox.IAlignContent' type. This class will be removed in a future release.")]
	public abstract class AlignContent : global::Java.Lang.Object {
		/// <summary>
		/// Each Register attribute names the matching Java field, and the values run 0 to 5 in
		/// declaration order. Because these are const, each value is copied into calling code when
		/// that code is built, so changing one here leaves already-built callers with the old
		/// number.
		/// </summary>
		[global::Android.Runtime.Register ("FLEX_START")]
		[global::System.Obsolete ("Use 'Com.Google.Android.Flexbox.IAlignContent.FlexStart'. This class will be removed in a future release.")]
		public const int FlexStart = (int) 0;

		[global::Android.Runtime.Register ("FLEX_END")]
		[global::System.Obsolete ("Use 'Com.Google.Android.Flexbox.IAlignContent.FlexEnd'. This class will be removed in a future release.")]
		public const int FlexEnd = (int) 1;

		[global::Android.Runtime.Register ("CENTER")]
		[global::System.Obsolete ("Use 'Com.Google.Android.Flexbox.IAlignContent.Center'. This class will be removed in a future release.")]
		public const int Center = (int) 2;

		[global::Android.Runtime.Register ("SPACE_BETWEEN")]
		[global::System.Obsolete ("Use 'Com.Google.Android.Flexbox.IAlignContent.SpaceBetween'. This class will be removed in a future release.")]
		public const int SpaceBetween = (int) 3;

		[global::Android.Runtime.Register ("SPACE_AROUND")]
		[global::System.Obsolete ("Use 'Com.Google.Android.Flexbox.IAlignContent.SpaceAround'. This class will be removed in a future release.")]
		public const int SpaceAround = (int) 4;

		[global::Android.Runtime.Register ("STRETCH")]
		[global::System.Obsolete ("Use 'Com.Google.Android.Flexbox.IAlignContent.Stretch'. This class will be removed in a future release.")]
		public const int Stretch = (int) 5;

		/// <summary>
		/// The class is abstract and its only constructor is internal, so code outside this
		/// assembly can neither create it nor derive from it and can use only its constants.
		/// </summary>
		internal AlignContent ()
		{
		}
	}

	/// <summary>
	/// Presents a Java object that implements the AlignContent interface as IAlignContent. Each
	/// member either forwards a call to the Java side or acts as an entry point from it, and the
	/// class keeps no instance fields of its own.
	/// </summary>
	[global::Android.Runtime.Register ("com/google/android/flexbox/AlignContent", DoNotGenerateAcw=true)]
	internal class IAlignContentInvoker : global::Java.Lang.Object, global::Com.Google.Android.Flexbox.IAlignContent {
		static readonly JniPeerMembers _members_Android_Runtime_IJavaObject = new XAPeerMembers ("Android/Runtime/IJavaObject", typeof (IAlignContentInvoker));

		/// <summary>
		/// The lookups of the Java type itself (JniPeerMembers, ThresholdClass, ThresholdType and
		/// java_class_ref) all read this table, so they resolve to
		/// com/google/android/flexbox/AlignContent.
		/// </summary>
		static readonly JniPeerMembers _members_com_google_android_flexbox_AlignContent = new XAPeerMembers ("com/google/android/flexbox/AlignContent", typeof (IAlignContentInvoker));

		static readonly JniPeerMembers _members_Java_Interop_IJavaPeerable = new XAPeerMembers ("Java/Interop/IJavaPeerable", typeof (IAlignContentInvoker));

		/// <summary>
		/// Method calls use this table instead, because annotationType, equals, hashCode and
		/// toString are declared on java.lang.annotation.Annotation and are looked up there by name
		/// and signature.
		/// </summary>
		static readonly JniPeerMembers _members_java_lang_annotation_Annotation = new XAPeerMembers ("java/lang/annotation/Annotation", typeof (IAlignContentInvoker));

		static readonly JniPeerMembers _members_System_IDisposable = new XAPeerMembers ("System/IDisposable", typeof (IAlignContentInvoker));

		private static IntPtr java_class_ref {
			get { return _members_com_google_android_flexbox_AlignContent.JniPeerType.PeerReference.Handle; }
		}

		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members_com_google_android_flexbox_AlignContent; }
		}

		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override IntPtr ThresholdClass {
			get { return _members_com_google_android_flexbox_AlignContent.JniPeerType.PeerReference.Handle; }
		}

		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Never)]
		protected override global::System.Type ThresholdType {
			get { return _members_com_google_android_flexbox_AlignContent.ManagedPeerType; }
		}

		/// <summary>
		/// Wraps an existing JNI handle, and transfer tells the base class whether to take over
		/// that reference or leave it with the caller.
		/// </summary>
		public IAlignContentInvoker (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer)
		{
		}

		static Delegate? cb_annotationType_AnnotationType_Ljava_lang_Class_;
		[global::System.Diagnostics.DebuggerDisableUserUnhandledExceptions]
		static IntPtr n_AnnotationType (IntPtr jnienv, IntPtr native__this)
		{
			// If the marshal environment can't be entered, the callback returns a zero handle,
			// which Java sees as null, without running any managed code.
			if (!JniEnvironment.BeginMarshalMethod (jnienv, out var __envp, out var __runtime)) return default (IntPtr);
			try {
				// DoNotTransfer is used because the incoming handle still belongs to the Java
				// caller. The null-forgiving operator treats the peer lookup as non-null.
				var __this = global::Java.Lang.Object.GetObject<global::Com.Google.Android.Flexbox.IAlignContent> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				global::Java.Lang.Class __ret = ((global::Java.Lang.Annotation.IAnnotation) __this).AnnotationType ();
				return JNIEnv.ToLocalJniHandle (__ret);
			} catch (Exception __e) {
				// An exception must not cross back into Java, so it is handed to the runtime and
				// the callback returns the default value instead.
				__runtime.OnUserUnhandledException (ref __envp, __e);
				return default (IntPtr);
			} finally {
				// This runs on every path, including after an exception, so each successful
				// BeginMarshalMethod is paired with an EndMarshalMethod.
				JniEnvironment.EndMarshalMethod (ref __envp);
			}
		}

		/// <summary>
		/// The delegate is created on the first call and the cached one is returned after that.
		/// Holding it in a static field keeps it from being collected while native code still holds
		/// it.
		/// </summary>
		static Delegate GetAnnotationTypeHandler ()
		{
			if (cb_annotationType_AnnotationType_Ljava_lang_Class_ is null)
				cb_annotationType_AnnotationType_Ljava_lang_Class_ = new _JniMarshal_PP_L (n_AnnotationType);
			return cb_annotationType_AnnotationType_Ljava_lang_Class_;
		}

		public unsafe global::Java.Lang.Class AnnotationType ()
		{
			// The id is the Java method name, a dot, and then its JNI signature: no arguments and
			// a java.lang.Class result.
			const string __id = "annotationType.()Ljava/lang/Class;";
			var __rm = _members_java_lang_annotation_Annotation.InstanceMethods.InvokeAbstractObjectMethod (__id, this, null);
			// TransferLocalRef hands the returned local reference to the new wrapper, which then
			// owns it and releases it.
			return global::Java.Lang.Object.GetObject<global::Java.Lang.Class> (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
		}

		static Delegate? cb_equals_Equals_Ljava_lang_Object__Z;
		[global::System.Diagnostics.DebuggerDisableUserUnhandledExceptions]
		static sbyte n_Equals_Ljava_lang_Object_ (IntPtr jnienv, IntPtr native__this, IntPtr native_obj)
		{
			if (!JniEnvironment.BeginMarshalMethod (jnienv, out var __envp, out var __runtime)) return default (sbyte);
			try {
				var __this = global::Java.Lang.Object.GetObject<global::Com.Google.Android.Flexbox.IAlignContent> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				var obj = global::Java.Lang.Object.GetObject<global::Java.Lang.Object> (native_obj, JniHandleOwnership.DoNotTransfer);
				bool __ret = ((global::Java.Lang.Annotation.IAnnotation) __this).Equals (obj);
				// A JNI boolean is a single byte, so true goes back as 1 and false as 0. The
				// failure paths also return 0.
				return __ret ? (sbyte) 1 : (sbyte) 0;
			} catch (Exception __e) {
				__runtime.OnUserUnhandledException (ref __envp, __e);
				return default (sbyte);
			} finally {
				JniEnvironment.EndMarshalMethod (ref __envp);
			}
		}

		static Delegate GetEquals_Ljava_lang_Object_Handler ()
		{
			if (cb_equals_Equals_Ljava_lang_Object__Z is null)
				cb_equals_Equals_Ljava_lang_Object__Z = new _JniMarshal_PPL_B (n_Equals_Ljava_lang_Object_);
			return cb_equals_Equals_Ljava_lang_Object__Z;
		}

		public unsafe bool Equals (global::Java.Lang.Object? obj)
		{
			const string __id = "equals.(Ljava/lang/Object;)Z";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// A null obj is sent as a zero handle, which Java sees as null; otherwise the
				// handle of obj's wrapper is passed.
				__args [0] = new JniArgumentValue ((obj == null) ? IntPtr.Zero : ((global::Java.Lang.Object) obj).Handle);
				var __rm = _members_java_lang_annotation_Annotation.InstanceMethods.InvokeAbstractBooleanMethod (__id, this, __args);
				return __rm;
			} finally {
				// Keeps obj reachable until the JNI call has returned, so its handle stays valid
				// for the whole call.
				GC.KeepAlive (obj);
			}
		}

		static Delegate? cb_hashCode_GetHashCode_I;
		[global::System.Diagnostics.DebuggerDisableUserUnhandledExceptions]
		static int n_GetHashCode (IntPtr jnienv, IntPtr native__this)
		{
			if (!JniEnvironment.BeginMarshalMethod (jnienv, out var __envp, out var __runtime)) return default (int);
			try {
				var __this = global::Java.Lang.Object.GetObject<global::Com.Google.Android.Flexbox.IAlignContent> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				int __ret = ((global::Java.Lang.Annotation.IAnnotation) __this).GetHashCode ();
				return __ret;
			} catch (Exception __e) {
				__runtime.OnUserUnhandledException (ref __envp, __e);
				return default (int);
			} finally {
				JniEnvironment.EndMarshalMethod (ref __envp);
			}
		}

		static Delegate GetGetHashCodeHandler ()
		{
			if (cb_hashCode_GetHashCode_I is null)
				cb_hashCode_GetHashCode_I = new _JniMarshal_PP_I (n_GetHashCode);
			return cb_hashCode_GetHashCode_I;
		}

		public unsafe int GetHashCode ()
		{
			const string __id = "hashCode.()I";
			var __rm = _members_java_lang_annotation_Annotation.InstanceMethods.InvokeAbstractInt32Method (__id, this, null);
			return __rm;
		}

		static Delegate? cb_toString_ToString_Ljava_lang_String_;
		[global::System.Diagnostics.DebuggerDisableUserUnhandledExceptions]
		static IntPtr n_ToString (IntPtr jnienv, IntPtr native__this)
		{
			if (!JniEnvironment.BeginMarshalMethod (jnienv, out var __envp, out var __runtime)) return default (IntPtr);
			try {
				var __this = global::Java.Lang.Object.GetObject<global::Com.Google.Android.Flexbox.IAlignContent> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				string __ret = ((global::Java.Lang.Annotation.IAnnotation) __this).ToString ();
				return JNIEnv.NewString (__ret);
			} catch (Exception __e) {
				__runtime.OnUserUnhandledException (ref __envp, __e);
				return default (IntPtr);
			} finally {
				JniEnvironment.EndMarshalMethod (ref __envp);
			}
		}

		static Delegate GetToStringHandler ()
		{
			if (cb_toString_ToString_Ljava_lang_String_ is null)
				cb_toString_ToString_Ljava_lang_String_ = new _JniMarshal_PP_L (n_ToString);
			return cb_toString_ToString_Ljava_lang_String_;
		}

		public unsafe string ToString ()
		{
			const string __id = "toString.()Ljava/lang/String;";
			var __rm = _members_java_lang_annotation_Annotation.InstanceMethods.InvokeAbstractObjectMethod (__id, this, null);
			return global::Android.Runtime.JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
		}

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
	}
}

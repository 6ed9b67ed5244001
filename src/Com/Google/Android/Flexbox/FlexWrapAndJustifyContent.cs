/*
 * Exposes two Java annotation types from the Android flexbox library to .NET: an empty marker
 * attribute, invoker classes that let a Java object implementing the FlexWrap or JustifyContent
 * annotation interface be used as IFlexWrap or IJustifyContent, and abstract classes holding their
 * integer constants. Managed calls on an invoker go out over JNI through a JniPeerMembers table,
 * looked up by a "name.signature" id string. Calls from Java come in through static n_ methods,
 * whose delegates are created on first request by the Get…Handler methods and then cached in
 * static fields. Each n_ method brackets its work with BeginMarshalMethod and EndMarshalMethod,
 * resolves the managed peer without taking ownership, and converts the result to a JNI value.
 */
using System;
using System.Text;
using Android.Runtime;

namespace Com.Google.Android.Flexbox
{
	/// <summary>
	/// Has no members; the Annotation attribute links it to the Java annotation type named in its
	/// argument, so it can mark managed code the way that annotation marks Java code.
	/// </summary>
	[global::Android.Runtime.AnnotationAttribute("com.google.android.flexbox.JustifyContent")]
	public class JustifyContentAttribute : global::System.Attribute
	{
		public JustifyContentAttribute() { }
	}
	/// <summary>
	/// DoNotGenerateAcw maps this class onto the existing Java type instead of producing a new Java
	/// wrapper class; every member forwards to the Java object behind the handle.
	/// </summary>
	[Register("com/google/android/flexbox/FlexWrap", DoNotGenerateAcw = true)]
	internal class IFlexWrapInvoker : global::Java.Lang.Object, global::Com.Google.Android.Flexbox.IFlexWrap, global::Java.Interop.IJavaPeerable
	{
		/// <summary>
		/// Same handle that ThresholdClass returns, taken from the peer table for the FlexWrap Java
		/// type.
		/// </summary>
		internal static IntPtr java_class_ref
		{
			get
			{
				return _members_com_google_android_flexbox_FlexWrap.JniPeerType.PeerReference.Handle;
			}
		}

		/// <summary>
		/// The runtime reads this table to find and cache Java method and field IDs for this peer.
		/// </summary>
		public override global::Java.Interop.JniPeerMembers JniPeerMembers
		{
			[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
			get
			{
				return _members_com_google_android_flexbox_FlexWrap;
			}
		}

		/// <summary>
		/// Paired with ThresholdType, this gives the Java class and managed type that the base
		/// Object treats as this peer's own.
		/// </summary>
		protected override IntPtr ThresholdClass
		{
			[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
			get
			{
				return _members_com_google_android_flexbox_FlexWrap.JniPeerType.PeerReference.Handle;
			}
		}

		protected override global::System.Type ThresholdType
		{
			[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
			get
			{
				return _members_com_google_android_flexbox_FlexWrap.ManagedPeerType;
			}
		}

		/// <summary>
		/// The method wrappers below use the java/lang/annotation/Annotation table because
		/// annotationType, equals, hashCode and toString are declared on that Java interface; the
		/// FlexWrap table supplies the class handle and managed type.
		/// </summary>
		static readonly global::Java.Interop.JniPeerMembers _members_Android_Runtime_IJavaObject = new global::Android.Runtime.XAPeerMembers ("Android/Runtime/IJavaObject", typeof (global::Com.Google.Android.Flexbox.IFlexWrapInvoker));
		static readonly global::Java.Interop.JniPeerMembers _members_com_google_android_flexbox_FlexWrap = new global::Android.Runtime.XAPeerMembers ("com/google/android/flexbox/FlexWrap", typeof (global::Com.Google.Android.Flexbox.IFlexWrapInvoker));
		static readonly global::Java.Interop.JniPeerMembers _members_Java_Interop_IJavaPeerable = new global::Android.Runtime.XAPeerMembers ("Java/Interop/IJavaPeerable", typeof (global::Com.Google.Android.Flexbox.IFlexWrapInvoker));
		static readonly global::Java.Interop.JniPeerMembers _members_java_lang_annotation_Annotation = new global::Android.Runtime.XAPeerMembers ("java/lang/annotation/Annotation", typeof (global::Com.Google.Android.Flexbox.IFlexWrapInvoker));
		static readonly global::Java.Interop.JniPeerMembers _members_System_IDisposable = new global::Android.Runtime.XAPeerMembers ("System/IDisposable", typeof (global::Com.Google.Android.Flexbox.IFlexWrapInvoker));

		/// <summary>
		/// transfer tells the base how to treat handle: with TransferLocalRef the new object takes
		/// over the local reference, and with DoNotTransfer the caller keeps it.
		/// </summary>
		public IFlexWrapInvoker (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer) {}

		static Delegate? cb_annotationType_AnnotationType_Ljava_lang_Class_;
		/// <summary>
		/// The _JniMarshal_PP_L shape takes the JNI environment and this pointers and returns a
		/// reference, matching annotationType()'s signature.
		/// </summary>
		static Delegate GetAnnotationTypeHandler ()
		{
			if (cb_annotationType_AnnotationType_Ljava_lang_Class_ is null)
				cb_annotationType_AnnotationType_Ljava_lang_Class_ = new _JniMarshal_PP_L (n_AnnotationType);
			return cb_annotationType_AnnotationType_Ljava_lang_Class_;
		}

		/// <summary>
		/// Java enters managed code here; if BeginMarshalMethod fails, no managed code runs and a
		/// zero handle goes back.
		/// </summary>
		[global::System.Diagnostics.DebuggerDisableUserUnhandledExceptions]
		static nint n_AnnotationType (IntPtr jnienv, IntPtr native__this)
		{
			if (!global::Java.Interop.JniEnvironment.BeginMarshalMethod (jnienv, out var __envp, out var __runtime))
				return default;
			try {
				// DoNotTransfer, because native__this belongs to the caller's JNI frame and must
				// not be released here.
				var __this = global::Java.Lang.Object.GetObject<global::Com.Google.Android.Flexbox.IFlexWrap> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				var __r = (global::Android.Runtime.IJavaObject?)((global::Java.Lang.Annotation.IAnnotation) __this).AnnotationType ();
				// Hands Java a new local reference as the return value; a null Class gives a zero
				// handle.
				return global::Android.Runtime.JNIEnv.ToLocalJniHandle (__r);
			} catch (global::System.Exception __e) {
				// Exceptions must not unwind into Java frames, so the runtime receives the
				// exception and the default value is returned.
				__runtime.OnUserUnhandledException (ref __envp, __e);
				return default;
			} finally {
				// Runs on the normal, caught and early-return paths alike, closing what
				// BeginMarshalMethod opened.
				global::Java.Interop.JniEnvironment.EndMarshalMethod (ref __envp);
			}
		}

		public unsafe global::Java.Lang.Class? AnnotationType ()
		{
			const string __id = "annotationType.()Ljava/lang/Class;";
			// InvokeAbstract… calls the method virtually on the Java object, so the Java
			// implementation decides the result.
			var __rm = _members_java_lang_annotation_Annotation.InstanceMethods.InvokeAbstractObjectMethod (__id, this, null);
			// TransferLocalRef makes the returned wrapper own the local reference; a Java null
			// yields null.
			return global::Java.Lang.Object.GetObject<global::Java.Lang.Class> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
		}

		static Delegate? cb_equals_Equals_Ljava_lang_Object__Z;
		static Delegate GetEquals_Ljava_lang_Object_Handler ()
		{
			if (cb_equals_Equals_Ljava_lang_Object__Z is null)
				cb_equals_Equals_Ljava_lang_Object__Z = new _JniMarshal_PPL_B (n_Equals_Ljava_lang_Object_);
			return cb_equals_Equals_Ljava_lang_Object__Z;
		}

		[global::System.Diagnostics.DebuggerDisableUserUnhandledExceptions]
		static sbyte n_Equals_Ljava_lang_Object_ (IntPtr jnienv, IntPtr native__this, IntPtr native_obj)
		{
			if (!global::Java.Interop.JniEnvironment.BeginMarshalMethod (jnienv, out var __envp, out var __runtime))
				return default;
			try {
				var __this = global::Java.Lang.Object.GetObject<global::Com.Google.Android.Flexbox.IFlexWrap> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				// native_obj may be zero, giving a null obj that is passed on as Java null.
				var obj = global::Java.Lang.Object.GetObject<global::Java.Lang.Object> (native_obj, JniHandleOwnership.DoNotTransfer);
				bool __r = ((global::Java.Lang.Annotation.IAnnotation) __this).Equals (obj);
				return __r ? (sbyte) 1 : (sbyte) 0;
			} catch (global::System.Exception __e) {
				__runtime.OnUserUnhandledException (ref __envp, __e);
				return default;
			} finally {
				global::Java.Interop.JniEnvironment.EndMarshalMethod (ref __envp);
			}
		}

		/// <summary>
		/// A null obj becomes IntPtr.Zero in the argument slot, so Java sees equals(null).
		/// </summary>
		public unsafe bool Equals (global::Java.Lang.Object? obj)
		{
			const string __id = "equals.(Ljava/lang/Object;)Z";
			try {
				// One stack slot holds the single argument, avoiding a heap allocation per call.
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
				__args [0] = new global::Java.Interop.JniArgumentValue ((obj == null) ? IntPtr.Zero : ((global::Java.Lang.Object) obj).Handle);
				var __rm = _members_java_lang_annotation_Annotation.InstanceMethods.InvokeAbstractBooleanMethod (__id, this, __args);
				return __rm;
			} finally {
				// Keeps obj reachable until the JNI call returns, so its handle cannot be released
				// while Java is still using it.
				global::System.GC.KeepAlive (obj);
			}
		}

		static Delegate? cb_hashCode_GetHashCode_I;
		static Delegate GetGetHashCodeHandler ()
		{
			if (cb_hashCode_GetHashCode_I is null)
				cb_hashCode_GetHashCode_I = new _JniMarshal_PP_I (n_GetHashCode);
			return cb_hashCode_GetHashCode_I;
		}

		[global::System.Diagnostics.DebuggerDisableUserUnhandledExceptions]
		static int n_GetHashCode (IntPtr jnienv, IntPtr native__this)
		{
			if (!global::Java.Interop.JniEnvironment.BeginMarshalMethod (jnienv, out var __envp, out var __runtime))
				return default;
			try {
				var __this = global::Java.Lang.Object.GetObject<global::Com.Google.Android.Flexbox.IFlexWrap> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				int __r = ((global::Java.Lang.Annotation.IAnnotation) __this).GetHashCode ();
				return __r;
			} catch (global::System.Exception __e) {
				__runtime.OnUserUnhandledException (ref __envp, __e);
				return default;
			} finally {
				global::Java.Interop.JniEnvironment.EndMarshalMethod (ref __envp);
			}
		}

		/// <summary>
		/// Gets hashCode() from the Java object; the int crosses JNI with no conversion.
		/// </summary>
		public unsafe int GetHashCode ()
		{
			const string __id = "hashCode.()I";
			var __rm = _members_java_lang_annotation_Annotation.InstanceMethods.InvokeAbstractInt32Method (__id, this, null);
			return __rm;
		}

		static Delegate? cb_toString_ToString_Ljava_lang_String_;
		static Delegate GetToStringHandler ()
		{
			if (cb_toString_ToString_Ljava_lang_String_ is null)
				cb_toString_ToString_Ljava_lang_String_ = new _JniMarshal_PP_L (n_ToString);
			return cb_toString_ToString_Ljava_lang_String_;
		}

		[global::System.Diagnostics.DebuggerDisableUserUnhandledExceptions]
		static IntPtr n_ToString (IntPtr jnienv, IntPtr native__this)
		{
			if (!global::Java.Interop.JniEnvironment.BeginMarshalMethod (jnienv, out var __envp, out var __runtime))
				return default;
			try {
				var __this = global::Java.Lang.Object.GetObject<global::Com.Google.Android.Flexbox.IFlexWrap> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				string? __r = ((global::Java.Lang.Annotation.IAnnotation) __this).ToString ();
				// Copies the managed string into a new Java string reference for the caller.
				return global::Android.Runtime.JNIEnv.NewString (__r);
			} catch (global::System.Exception __e) {
				__runtime.OnUserUnhandledException (ref __envp, __e);
				return default;
			} finally {
				global::Java.Interop.JniEnvironment.EndMarshalMethod (ref __envp);
			}
		}

		public unsafe string? ToString ()
		{
			const string __id = "toString.()Ljava/lang/String;";
			var __rm = _members_java_lang_annotation_Annotation.InstanceMethods.InvokeAbstractObjectMethod (__id, this, null);
			// GetString copies the Java string into a managed one and, under TransferLocalRef,
			// releases the local reference.
			return global::Android.Runtime.JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
		}

		/// <summary>
		/// The three explicit IJavaPeerable members forward to Java.Lang.Object, so interface calls
		/// keep the base identity hash, reference and unregister behaviour.
		/// </summary>
		int global::Java.Interop.IJavaPeerable.JniIdentityHashCode => base.JniIdentityHashCode;

		global::Java.Interop.JniObjectReference global::Java.Interop.IJavaPeerable.PeerReference => base.PeerReference;

		void global::Java.Interop.IJavaPeerable.UnregisterFromRuntime () => base.UnregisterFromRuntime ();
	}
	/// <summary>
	/// Holds only constants; the Obsolete text points to the matching members on IFlexWrap.
	/// </summary>
	[global::Android.Runtime.Register ("mono/internal/com/google/android/flexbox/FlexWrap", DoNotGenerateAcw=true)]
	[global::System.Obsolete ("Use the 'Com.Google.Android.Flexbox.IFlexWrap' type. This class will be removed in a future release.")]
	public abstract class FlexWrap : global::Java.Lang.Object
	{
		/// <summary>
		/// Each constant mirrors the Java field named in Register: NOWRAP is 0, WRAP 1,
		/// WRAP_REVERSE 2.
		/// </summary>
		[Register ("WRAP")]
		[global::System.Obsolete ("Use 'Com.Google.Android.Flexbox.IFlexWrap.Wrap'. This class will be removed in a future release.")]
		public const int Wrap = (int) 1;

		[Register ("NOWRAP")]
		[global::System.Obsolete ("Use 'Com.Google.Android.Flexbox.IFlexWrap.Nowrap'. This class will be removed in a future release.")]
		public const int Nowrap = (int) 0;

		[Register ("WRAP_REVERSE")]
		[global::System.Obsolete ("Use 'Com.Google.Android.Flexbox.IFlexWrap.WrapReverse'. This class will be removed in a future release.")]
		public const int WrapReverse = (int) 2;

		/// <summary>
		/// Internal, so code outside this assembly cannot derive from or create this class.
		/// </summary>
		internal FlexWrap () {}
	}
	/// <summary>
	/// Follows the FlexWrap invoker member for member, with every lookup keyed to the
	/// JustifyContent Java type.
	/// </summary>
	[Register ("com/google/android/flexbox/JustifyContent", DoNotGenerateAcw = true)]
	internal class IJustifyContentInvoker : global::Java.Lang.Object, global::Com.Google.Android.Flexbox.IJustifyContent, global::Java.Interop.IJavaPeerable
	{
		/// <summary>
		/// Class handle for the JustifyContent Java type; matches ThresholdClass.
		/// </summary>
		internal static IntPtr java_class_ref
		{
			get
			{
				return _members_com_google_android_flexbox_JustifyContent.JniPeerType.PeerReference.Handle;
			}
		}

		/// <summary>
		/// Supplies the JustifyContent peer table for method and field lookups on this peer.
		/// </summary>
		public override global::Java.Interop.JniPeerMembers JniPeerMembers
		{
			[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
			get
			{
				return _members_com_google_android_flexbox_JustifyContent;
			}
		}

		protected override IntPtr ThresholdClass
		{
			[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
			get
			{
				return _members_com_google_android_flexbox_JustifyContent.JniPeerType.PeerReference.Handle;
			}
		}

		/// <summary>
		/// Managed type recorded in the JustifyContent peer table.
		/// </summary>
		protected override global::System.Type ThresholdType {
			[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
			get
			{
				return _members_com_google_android_flexbox_JustifyContent.ManagedPeerType;
			}
		}

		/// <summary>
		/// As above, the Annotation table serves the method wrappers and the JustifyContent table
		/// serves the class handle and type.
		/// </summary>
		static readonly global::Java.Interop.JniPeerMembers _members_Android_Runtime_IJavaObject = new global::Android.Runtime.XAPeerMembers ("Android/Runtime/IJavaObject", typeof (global::Com.Google.Android.Flexbox.IJustifyContentInvoker));
		static readonly global::Java.Interop.JniPeerMembers _members_com_google_android_flexbox_JustifyContent = new global::Android.Runtime.XAPeerMembers ("com/google/android/flexbox/JustifyContent", typeof (global::Com.Google.Android.Flexbox.IJustifyContentInvoker));
		static readonly global::Java.Interop.JniPeerMembers _members_Java_Interop_IJavaPeerable = new global::Android.Runtime.XAPeerMembers ("Java/Interop/IJavaPeerable", typeof (global::Com.Google.Android.Flexbox.IJustifyContentInvoker));
		static readonly global::Java.Interop.JniPeerMembers _members_java_lang_annotation_Annotation = new global::Android.Runtime.XAPeerMembers ("java/lang/annotation/Annotation", typeof (global::Com.Google.Android.Flexbox.IJustifyContentInvoker));
		static readonly global::Java.Interop.JniPeerMembers _members_System_IDisposable = new global::Android.Runtime.XAPeerMembers ("System/IDisposable", typeof (global::Com.Google.Android.Flexbox.IJustifyContentInvoker));

		/// <summary>
		/// Ownership of handle follows transfer, exactly as in the FlexWrap invoker's constructor.
		/// </summary>
		public IJustifyContentInvoker (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer) {}

		static Delegate? cb_annotationType_AnnotationType_Ljava_lang_Class_;
		/// <summary>
		/// Built once, then reused for every later native registration of annotationType.
		/// </summary>
		static Delegate GetAnnotationTypeHandler ()
		{
			if (cb_annotationType_AnnotationType_Ljava_lang_Class_ is null)
				cb_annotationType_AnnotationType_Ljava_lang_Class_ = new _JniMarshal_PP_L (n_AnnotationType);
			return cb_annotationType_AnnotationType_Ljava_lang_Class_;
		}

		[global::System.Diagnostics.DebuggerDisableUserUnhandledExceptions]
		static nint n_AnnotationType (IntPtr jnienv, IntPtr native__this)
		{
			if (!global::Java.Interop.JniEnvironment.BeginMarshalMethod (jnienv, out var __envp, out var __runtime))
				return default;
			try {
				// The peer is resolved as IJustifyContent, then cast to IAnnotation so the
				// interface method is called.
				var __this = global::Java.Lang.Object.GetObject<global::Com.Google.Android.Flexbox.IJustifyContent> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				var __r = (global::Android.Runtime.IJavaObject?)((global::Java.Lang.Annotation.IAnnotation) __this).AnnotationType ();
				return global::Android.Runtime.JNIEnv.ToLocalJniHandle (__r);
			} catch (global::System.Exception __e) {
				__runtime.OnUserUnhandledException (ref __envp, __e);
				return default;
			} finally {
				global::Java.Interop.JniEnvironment.EndMarshalMethod (ref __envp);
			}
		}

		public unsafe global::Java.Lang.Class? AnnotationType ()
		{
			const string __id = "annotationType.()Ljava/lang/Class;";
			// The id string combines the Java method name with its JNI signature: no arguments,
			// returns a Class.
			var __rm = _members_java_lang_annotation_Annotation.InstanceMethods.InvokeAbstractObjectMethod (__id, this, null);
			return global::Java.Lang.Object.GetObject<global::Java.Lang.Class> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
		}

		static Delegate? cb_equals_Equals_Ljava_lang_Object__Z;
		static Delegate GetEquals_Ljava_lang_Object_Handler ()
		{
			if (cb_equals_Equals_Ljava_lang_Object__Z is null)
				cb_equals_Equals_Ljava_lang_Object__Z = new _JniMarshal_PPL_B (n_Equals_Ljava_lang_Object_);
			return cb_equals_Equals_Ljava_lang_Object__Z;
		}

		[global::System.Diagnostics.DebuggerDisableUserUnhandledExceptions]
		static sbyte n_Equals_Ljava_lang_Object_ (IntPtr jnienv, IntPtr native__this, IntPtr native_obj)
		{
			if (!global::Java.Interop.JniEnvironment.BeginMarshalMethod (jnienv, out var __envp, out var __runtime))
				return default;
			try {
				var __this = global::Java.Lang.Object.GetObject<global::Com.Google.Android.Flexbox.IJustifyContent> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				var obj = global::Java.Lang.Object.GetObject<global::Java.Lang.Object> (native_obj, JniHandleOwnership.DoNotTransfer);
				bool __r = ((global::Java.Lang.Annotation.IAnnotation) __this).Equals (obj);
				return __r ? (sbyte) 1 : (sbyte) 0;
			} catch (global::System.Exception __e) {
				__runtime.OnUserUnhandledException (ref __envp, __e);
				return default;
			} finally {
				global::Java.Interop.JniEnvironment.EndMarshalMethod (ref __envp);
			}
		}

		/// <summary>
		/// Same argument marshalling as the FlexWrap Equals: a null obj is sent as a zero handle.
		/// </summary>
		public unsafe bool Equals (global::Java.Lang.Object? obj)
		{
			const string __id = "equals.(Ljava/lang/Object;)Z";
			try {
				global::Java.Interop.JniArgumentValue* __args = stackalloc global::Java.Interop.JniArgumentValue [1];
				__args [0] = new global::Java.Interop.JniArgumentValue ((obj == null) ? IntPtr.Zero : ((global::Java.Lang.Object) obj).Handle);
				var __rm = _members_java_lang_annotation_Annotation.InstanceMethods.InvokeAbstractBooleanMethod (__id, this, __args);
				return __rm;
			} finally {
				// Holding obj alive here protects the handle stored in the argument slot above.
				global::System.GC.KeepAlive (obj);
			}
		}

		static Delegate? cb_hashCode_GetHashCode_I;
		static Delegate GetGetHashCodeHandler ()
		{
			if (cb_hashCode_GetHashCode_I is null)
				cb_hashCode_GetHashCode_I = new _JniMarshal_PP_I (n_GetHashCode);
			return cb_hashCode_GetHashCode_I;
		}

		[global::System.Diagnostics.DebuggerDisableUserUnhandledExceptions]
		static int n_GetHashCode (IntPtr jnienv, IntPtr native__this)
		{
			if (!global::Java.Interop.JniEnvironment.BeginMarshalMethod (jnienv, out var __envp, out var __runtime))
				return default;
			try {
				var __this = global::Java.Lang.Object.GetObject<global::Com.Google.Android.Flexbox.IJustifyContent> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				int __r = ((global::Java.Lang.Annotation.IAnnotation) __this).GetHashCode ();
				return __r;
			} catch (global::System.Exception __e) {
				__runtime.OnUserUnhandledException (ref __envp, __e);
				return default;
			} finally {
				global::Java.Interop.JniEnvironment.EndMarshalMethod (ref __envp);
			}
		}

		/// <summary>
		/// Forwards to Java hashCode() with no arguments.
		/// </summary>
		public unsafe int GetHashCode ()
		{
			const string __id = "hashCode.()I";
			var __rm = _members_java_lang_annotation_Annotation.InstanceMethods.InvokeAbstractInt32Method (__id, this, null);
			return __rm;
		}

		static Delegate? cb_toString_ToString_Ljava_lang_String_;
		static Delegate GetToStringHandler ()
		{
			if (cb_toString_ToString_Ljava_lang_String_ is null)
				cb_toString_ToString_Ljava_lang_String_ = new _JniMarshal_PP_L (n_ToString);
			return cb_toString_ToString_Ljava_lang_String_;
		}

		[global::System.Diagnostics.DebuggerDisableUserUnhandledExceptions]
		static IntPtr n_ToString (IntPtr jnienv, IntPtr native__this)
		{
			if (!global::Java.Interop.JniEnvironment.BeginMarshalMethod (jnienv, out var __envp, out var __runtime))
				return default;
			try {
				var __this = global::Java.Lang.Object.GetObject<global::Com.Google.Android.Flexbox.IJustifyContent> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				string? __r = ((global::Java.Lang.Annotation.IAnnotation) __this).ToString ();
				return global::Android.Runtime.JNIEnv.NewString (__r);
			} catch (global::System.Exception __e) {
				__runtime.OnUserUnhandledException (ref __envp, __e);
				return default;
			} finally {
				global::Java.Interop.JniEnvironment.EndMarshalMethod (ref __envp);
			}
		}

		/// <summary>
		/// Forwards to Java toString() and returns a managed copy.
		/// </summary>
		public unsafe string? ToString ()
		{
			const string __id = "toString.()Ljava/lang/String;";
			var __rm = _members_java_lang_annotation_Annotation.InstanceMethods.InvokeAbstractObjectMethod (__id, this, null);
			return global::Android.Runtime.JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef);
		}

		/// <summary>
		/// Forwarding these IJavaPeerable members keeps the interface view consistent with the base
		/// object.
		/// </summary>
		int global::Java.Interop.IJavaPeerable.JniIdentityHashCode => base.JniIdentityHashCode;

		global::Java.Interop.JniObjectReference global::Java.Interop.IJavaPeerable.PeerReference => base.PeerReference;

		void global::Java.Interop.IJavaPeerable.UnregisterFromRuntime () => base.UnregisterFromRuntime ();
	}
	/// <summary>
	/// Constant holder for justify-content modes; Obsolete directs callers to IJustifyContent.
	/// </summary>
	[global::Android.Runtime.Register ("mono/internal/com/google/android/flexbox/JustifyContent", DoNotGenerateAcw=true)]
	[global::System.Obsolete ("Use the 'Com.Google.Android.Flexbox.IJustifyContent' type. This class will be removed in a future release.")]
	public abstract class JustifyContent : global::Java.Lang.Object
	{
		/// <summary>
		/// Values run from 0 to 5 in this order: FLEX_START, FLEX_END, CENTER, SPACE_BETWEEN,
		/// SPACE_AROUND, SPACE_EVENLY.
		/// </summary>
		[Register ("FLEX_START")]
		[global::System.Obsolete ("Use 'Com.Google.Android.Flexbox.IJustifyContent.FlexStart'. This class will be removed in a future release.")]
		public const int FlexStart = (int) 0;

		[Register ("FLEX_END")]
		[global::System.Obsolete ("Use 'Com.Google.Android.Flexbox.IJustifyContent.FlexEnd'. This class will be removed in a future release.")]
		public const int FlexEnd = (int) 1;

		[Register ("CENTER")]
		[global::System.Obsolete ("Use 'Com.Google.Android.Flexbox.IJustifyContent.Center'. This class will be removed in a future release.")]
		public const int Center = (int) 2;

		[Register ("SPACE_BETWEEN")]
		[global::System.Obsolete ("Use 'Com.Google.Android.Flexbox.IJustifyContent.SpaceBetween'. This class will be removed in a future release.")]
		public const int SpaceBetween = (int) 3;

		[Register ("SPACE_AROUND")]
		[global::System.Obsolete ("Use 'Com.Google.Android.Flexbox.IJustifyContent.SpaceAround'. This class will be removed in a future release.")]
		public const int SpaceAround = (int) 4;

		[Register ("SPACE_EVENLY")]
		[global::System.Obsolete ("Use 'Com.Google.Android.Flexbox.IJustifyContent.SpaceEvenly'. This class will be removed in a future release.")]
		public const int SpaceEvenly = (int) 5;

		/// <summary>
		/// Internal constructor, so this class cannot be created or extended outside the assembly.
		/// </summary>
		internal JustifyContent () {}
	}
}

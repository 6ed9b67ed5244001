/*
 * A managed wrapper around a Java item-decoration class for a RecyclerView, used to set a drawable
 * and an orientation on it. Managed calls to SetDrawable and SetOrientation are sent to the Java
 * object through the shared _members lookup table. Java can also call back into managed code: each
 * setter has a cached delegate and a static n_ entry point that finds the managed instance and
 * calls the virtual C# method. This lets an override in a managed subclass run when Java calls the
 * setter. The Both constant equals Horizontal | Vertical as numbers (1 | 2 = 3).
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace Com.Google.Android.Flexbox {
	// Metadata.xml XPath class reference: path="/api/package[@name='com.google.android.flexbox']/class[@name='FlexboxItemDecoration']"
	[global::Android.Runtime.Register ("com/google/android/flexbox/FlexboxItemDecoration", DoNotGenerateAcw=true)]
	public class FlexboxItemDecoration : global::AndroidX.RecyclerView.Widget.RecyclerView.ItemDecoration {
		// Metadata.xml XPath field reference: path="/api/package[@name='com.google.android.flexbox']/class[@name='FlexboxItemDecoration']/field[@name='BOTH']"
		[Register ("BOTH")]
		public const int Both = 3;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.google.android.flexbox']/class[@name='FlexboxItemDecoration']/field[@name='HORIZONTAL']"
		[Register ("HORIZONTAL")]
		public const int Horizontal = 1;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.google.android.flexbox']/class[@name='FlexboxItemDecoration']/field[@name='VERTICAL']"
		[Register ("VERTICAL")]
		public const int Vertical = 2;

		/// <summary>
		/// Holds the JNI class and method lookups for this Java type, shared by all instances;
		/// every property and call below goes through it.
		/// </summary>
		static readonly JniPeerMembers _members = new XAPeerMembers ("com/google/android/flexbox/FlexboxItemDecoration", typeof (FlexboxItemDecoration));

		/// <summary>
		/// The raw JNI class handle for this type; `new` hides the base class's member with the
		/// same name.
		/// </summary>
		internal static new nint class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}
		/// <summary>
		/// Reports this class's own JNI class to the base class instead of the one it inherits.
		/// </summary>
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		protected override nint ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}
		/// <summary>
		/// The managed type that goes with ThresholdClass, taken from the same _members table.
		/// </summary>
		[global::System.ComponentModel.EditorBrowsable (global::System.ComponentModel.EditorBrowsableState.Advanced)]
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}
		protected FlexboxItemDecoration (nint javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.google.android.flexbox']/class[@name='FlexboxItemDecoration']/constructor[@name='FlexboxItemDecoration' and count(parameter)=1 and parameter[1][@type='android.content.Context']]"
		[global::Android.Runtime.Register (".ctor", "(Landroid/content/Context;)V", "")]
		public unsafe FlexboxItemDecoration (global::Android.Content.Context? context) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A non-zero Handle means a Java peer is already attached, so no second Java object is
			// created.
			if (Handle != IntPtr.Zero)
				return;

			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue ((context == null) ? IntPtr.Zero : ((global::Java.Lang.Object) context).Handle);
				// Passing GetType() lets a managed subclass get an instance of its own Java type
				// rather than this base type.
				var __r = _members.InstanceMethods.StartCreateInstance ("(Landroid/content/Context;)V", GetType (), __args);
				// The handle is stored before FinishCreateInstance runs the Java constructor, so
				// the object is already linked to its Java peer during that call.
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(Landroid/content/Context;)V", this, __args);
			} finally {
				// Keeps context from being collected while its raw handle is in the argument
				// buffer.
				global::System.GC.KeepAlive (context);
			}
		}

		/// <summary>
		/// Cached so that one delegate instance is created and kept alive for as long as Java may
		/// call it.
		/// </summary>
		static Delegate? cb_setDrawable_SetDrawable_Landroid_graphics_drawable_Drawable__V;
#pragma warning disable 0169
		/// <summary>
		/// The Register attribute on SetDrawable names this method, and it is used to bind the Java
		/// setDrawable callback to n_SetDrawable.
		/// </summary>
		static Delegate GetSetDrawable_Landroid_graphics_drawable_Drawable_Handler ()
		{
			if (cb_setDrawable_SetDrawable_Landroid_graphics_drawable_Drawable__V == null)
				cb_setDrawable_SetDrawable_Landroid_graphics_drawable_Drawable__V = new _JniMarshal_PPL_V (n_SetDrawable_Landroid_graphics_drawable_Drawable_);
			return cb_setDrawable_SetDrawable_Landroid_graphics_drawable_Drawable__V;
		}

		/// <summary>
		/// Entry point from Java; it must not let a managed exception cross the JNI boundary.
		/// </summary>
		[global::System.Diagnostics.DebuggerDisableUserUnhandledExceptions]
		static void n_SetDrawable_Landroid_graphics_drawable_Drawable_ (IntPtr jnienv, IntPtr native__this, IntPtr native_drawable)
		{
			global::Java.Interop.JniTransition body;
			global::Java.Interop.JniRuntime runtime;
			// If the marshal transition cannot begin, the call returns without doing anything.
			if (!global::Java.Interop.JniEnvironment.BeginMarshalMethod (jnienv, out body, out runtime))
				return;
			try {
				// DoNotTransfer borrows Java's reference to the object without taking ownership of
				// it.
				Com.Google.Android.Flexbox.FlexboxItemDecoration __this = global::Java.Lang.Object.GetObject<Com.Google.Android.Flexbox.FlexboxItemDecoration> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				global::Android.Graphics.Drawables.Drawable? drawable = global::Java.Lang.Object.GetObject<global::Android.Graphics.Drawables.Drawable> (native_drawable, JniHandleOwnership.DoNotTransfer);
				// Calls the virtual method, so an override in a subclass is the code that runs.
				__this.SetDrawable (drawable);
			} catch (global::System.Exception __e) {
				// The exception is passed to the runtime instead of being thrown back into Java.
				runtime.OnUserUnhandledException (ref body, __e);
			} finally {
				global::Java.Interop.JniEnvironment.EndMarshalMethod (ref body);
			}
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.flexbox']/class[@name='FlexboxItemDecoration']/method[@name='setDrawable' and count(parameter)=1 and parameter[1][@type='android.graphics.drawable.Drawable']]"
		[Register ("setDrawable", "(Landroid/graphics/drawable/Drawable;)V", "GetSetDrawable_Landroid_graphics_drawable_Drawable_Handler")]
		public virtual unsafe void SetDrawable (global::Android.Graphics.Drawables.Drawable? drawable)
		{
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// A null drawable is sent to Java as a zero handle.
				__args [0] = new JniArgumentValue ((drawable == null) ? IntPtr.Zero : ((global::Java.Lang.Object) drawable).Handle);
					// The signature string picks the one-argument Java overload of setDrawable.
					_members.InstanceMethods.InvokeVirtualVoidMethod ("setDrawable.(Landroid/graphics/drawable/Drawable;)V", this, __args);
			} finally {
				global::System.GC.KeepAlive (drawable);
			}
		}

		/// <summary>
		/// Cached callback delegate for setOrientation, built the same way as the one for
		/// setDrawable.
		/// </summary>
		static Delegate? cb_setOrientation_SetOrientation_I_V;
#pragma warning disable 0169
		static Delegate GetSetOrientation_IHandler ()
		{
			if (cb_setOrientation_SetOrientation_I_V == null)
				cb_setOrientation_SetOrientation_I_V = new _JniMarshal_PPI_V (n_SetOrientation_I);
			return cb_setOrientation_SetOrientation_I_V;
		}

		[global::System.Diagnostics.DebuggerDisableUserUnhandledExceptions]
		static void n_SetOrientation_I (IntPtr jnienv, IntPtr native__this, int orientation)
		{
			global::Java.Interop.JniTransition body;
			global::Java.Interop.JniRuntime runtime;
			// If the transition fails, the call returns without doing anything.
			if (!global::Java.Interop.JniEnvironment.BeginMarshalMethod (jnienv, out body, out runtime))
				return;
			try {
				Com.Google.Android.Flexbox.FlexboxItemDecoration __this = global::Java.Lang.Object.GetObject<Com.Google.Android.Flexbox.FlexboxItemDecoration> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				__this.SetOrientation (orientation);
			} catch (global::System.Exception __e) {
				runtime.OnUserUnhandledException (ref body, __e);
			} finally {
				global::Java.Interop.JniEnvironment.EndMarshalMethod (ref body);
			}
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.google.android.flexbox']/class[@name='FlexboxItemDecoration']/method[@name='setOrientation' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("setOrientation", "(I)V", "GetSetOrientation_IHandler")]
		public virtual unsafe void SetOrientation (int orientation)
		{
			// Orientation is a plain int, so no GC.KeepAlive is needed, and the value is not
			// checked against Horizontal, Vertical or Both before it is sent.
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue (orientation);
			_members.InstanceMethods.InvokeVirtualVoidMethod ("setOrientation.(I)V", this, __args);
		}

	}
}

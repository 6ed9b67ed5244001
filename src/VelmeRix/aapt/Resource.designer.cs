// Generated from aapt's R.java
namespace VelmeRix
{
    public partial class Resource
    {
        public partial class Attribute
        {
        }
        public partial class Id
        {
            public const int backlightView = 0x7f040007;
            public const int detailView = 0x7f040004;
            public const int hostView = 0x7f040003;
            public const int keyboard = 0x7f040000;
            public const int menuView = 0x7f040005;
            public const int particleBridge = 0x7f040006;
            public const int subLayout = 0x7f040001;
            public const int tabView = 0x7f040002;
        }
        public partial class Layout
        {
            public const int keyboard_view = 0x7f020000;
        }
        public partial class Xml
        {
            public const int file_paths = 0x7f030000;
            public const int method = 0x7f030001;
        }
    }
}

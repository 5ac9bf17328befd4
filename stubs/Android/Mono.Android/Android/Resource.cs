// Stand-in of the framework's resource ids (android.R) that the app and the stand-in name.
namespace Android
{
    public class Resource
    {
        public class Attribute
        {
            public const int StateEnabled = 0x0101009e;
            public const int StatePressed = 0x010100a7;
            public const int StateSelected = 0x010100a1;
            public const int StateChecked = 0x010100a0;
        }

        public class Id
        {
            public const int Content = 0x01020002;
            public const int Message = 0x0102000b;
            public const int Title = 0x01020016;
            public const int Button1 = 0x01020019;
            public const int Button2 = 0x0102001a;
            public const int Button3 = 0x0102001b;
        }

        public class Color
        {
            public const int Transparent = 0x0106000d;
            public const int White = 0x0106000b;
            public const int Black = 0x0106000c;
        }
    }
}

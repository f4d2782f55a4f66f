// The ids aapt gives the files under Resources/ (drawable, layout, values).
[assembly: global::Android.Runtime.ResourceDesignerAttribute("Solmenix.Droid.Resource", IsApplication = true)]

namespace Solmenix.Droid
{
    public partial class Resource
    {
        public partial class Drawable
        {
            public const int background01 = 0x7f020000;
            public const int droid_action_bg_titulo_deptos = 0x7f020001;
            public const int icon = 0x7f020002;
            public const int logo_solmenix = 0x7f020003;
            public const int menu_edificio = 0x7f020004;
            public const int menu_enviar = 0x7f020005;
            public const int menu_inicio = 0x7f020006;
            public const int menu_lecturas = 0x7f020007;
        }

        public partial class Layout
        {
            public const int Tabbar = 0x7f030000;
            public const int Toolbar = 0x7f030001;
        }

        public partial class Style
        {
            public const int MainTheme = 0x7f040000;
        }
    }
}

// Resource ids as aapt assigned them to the files in Resources/.
[assembly: global::Android.Runtime.ResourceDesignerAttribute("LearningDiary.Android.Resource", IsApplication=true)]

namespace LearningDiary.Android
{
	public partial class Resource
	{
		public partial class Color
		{
			public const int LDRed = 0x7f040000;
		}
		public partial class Drawable
		{
			public const int ic_drawer_light = 0x7f020000;
		}
		public partial class Id
		{
			public const int analysisdata_tags = 0x7f080005;
			public const int analysisdata_templates = 0x7f080003;
			public const int buttonLogin = 0x7f080019;
			public const int buttonWelcomeLogin = 0x7f080031;
			public const int buttonWelcomeSkip = 0x7f080032;
			public const int button_accountsettings = 0x7f08002a;
			public const int button_reselectroles = 0x7f08002b;
			public const int closeText = 0x7f08000b;
			public const int description = 0x7f08001d;
			public const int doneText = 0x7f08001c;
			public const int drawerLayout = 0x7f08002c;
			public const int editText = 0x7f08001b;
			public const int image_settingsiconview = 0x7f080026;
			public const int inputEmail = 0x7f080017;
			public const int inputPass = 0x7f080018;
			public const int labelWait = 0x7f08001a;
			public const int leftDrawer = 0x7f08002e;
			public const int list = 0x7f08000a;
			public const int mainFrame = 0x7f08002d;
			public const int menu_add = 0x7f080033;
			public const int menu_settings_done = 0x7f080034;
			public const int nameText = 0x7f08000c;
			public const int noItemsText = 0x7f080009;
			public const int progress = 0x7f08002f;
			public const int propertyName = 0x7f080021;
			public const int propertyValue = 0x7f080022;
			public const int refresher = 0x7f080023;
			public const int regionName = 0x7f080020;
			public const int resourceList = 0x7f080024;
			public const int resourceeditscreen_deletebutton = 0x7f080011;
			public const int resourceeditscreen_edittitle = 0x7f08000e;
			public const int resourceeditscreen_properties = 0x7f080010;
			public const int resourceeditscreen_tags = 0x7f08000f;
			public const int role = 0x7f08001e;
			public const int selectedImg = 0x7f08000d;
			public const int tag = 0x7f08001f;
			public const int tagList = 0x7f080030;
			public const int tageditscreen_deletebutton = 0x7f080016;
			public const int tageditscreen_editname = 0x7f080013;
			public const int tageditscreen_nameprompt = 0x7f080012;
			public const int tageditscreen_parentroleprompt = 0x7f080014;
			public const int tageditscreen_roleselect = 0x7f080015;
			public const int text_analysisdatatitle = 0x7f080006;
			public const int text_analysisdatavalue = 0x7f080007;
			public const int text_settingsheading1 = 0x7f080027;
			public const int text_settingsheading2 = 0x7f080028;
			public const int text_settingsheading3 = 0x7f080029;
			public const int text_tagsheading = 0x7f080004;
			public const int text_templatesheading = 0x7f080002;
			public const int text_totalcredits = 0x7f080001;
			public const int text_totalentries = 0x7f080000;
			public const int textview = 0x7f080025;
			public const int titleText = 0x7f080008;
		}
		public partial class Layout
		{
			public const int AnalysisFragment = 0x7f030000;
			public const int AnalysisFragmentDataRow = 0x7f030001;
			public const int generic_select_dialog = 0x7f030002;
			public const int generic_select_dialog_item = 0x7f030003;
			public const int layout_resource_edit_screen = 0x7f030004;
			public const int layout_tag_role_edit_screen = 0x7f030005;
			public const int Login = 0x7f030006;
			public const int multiline_text_edit_dialog = 0x7f030007;
			public const int new_resource_cell = 0x7f030008;
			public const int new_resource_dialog = 0x7f030009;
			public const int new_tag_dialog = 0x7f03000a;
			public const int resource_edit_property_row = 0x7f03000b;
			public const int ResourcesFragment = 0x7f03000c;
			public const int SelectorRow = 0x7f03000d;
			public const int SettingsScreen = 0x7f03000e;
			public const int SideMenu = 0x7f03000f;
			public const int support_simple_spinner_dropdown_item = 0x7f030010;
			public const int Syncing = 0x7f030011;
			public const int TagManagementFragment = 0x7f030012;
			public const int Welcome = 0x7f030013;
		}
		public partial class Menu
		{
			public const int menu_add = 0x7f070000;
			public const int menu_settings = 0x7f070001;
		}
		public partial class String
		{
			public const int app_name = 0x7f050000;
		}
		public partial class Style
		{
			public const int LearningDiaryThemeNoBar = 0x7f060000;
		}
	}
}

#pragma warning disable 1591

namespace VelnoTor
{
	/// <summary>
	///  Convenience class for accessing all the resources.
	/// </summary>
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
	public partial class Resource
	{
		static Resource()
		{
			Android.Runtime.ResourceIdManager.UpdateIdValues();
		}
		
		public static void UpdateIdValues()
		{
		}
		
		public partial class Attribute
		{
			
			static Attribute()
			{
				Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Attribute()
			{
			}
		}
		
		public partial class Drawable
		{
			
			// aapt resource value: 0x7f020000
			public const int crop_ico = 2130837504;
			
			// aapt resource value: 0x7f020001
			public const int crop_precision_ico = 2130837505;
			
			// aapt resource value: 0x7f020002
			public const int Icon = 2130837506;
			
			// aapt resource value: 0x7f020003
			public const int open_ico = 2130837507;
			
			// aapt resource value: 0x7f020004
			public const int save_ico = 2130837508;
			
			// aapt resource value: 0x7f020005
			public const int white_circle = 2130837509;
			
			static Drawable()
			{
				Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Drawable()
			{
			}
		}
		
		public partial class Id
		{
			
			// aapt resource value: 0x7f050004
			public const int ImageCrop_CropPrecision_IB = 2131034116;
			
			// aapt resource value: 0x7f050003
			public const int ImageCrop_CropSimple_IB = 2131034115;
			
			// aapt resource value: 0x7f050002
			public const int ImageCrop_Display_IV = 2131034114;
			
			// aapt resource value: 0x7f050005
			public const int ImageCrop_Loading_PB = 2131034117;
			
			// aapt resource value: 0x7f050000
			public const int ImageCrop_OpenImage_IB = 2131034112;
			
			// aapt resource value: 0x7f050001
			public const int ImageCrop_SaveImage_IB = 2131034113;
			
			// aapt resource value: 0x7f050006
			public const int NICA_Crop_NICF = 2131034118;
			
			// aapt resource value: 0x7f050007
			public const int NICA_Loading_PB = 2131034119;
			
			// aapt resource value: 0x7f05000c
			public const int NICF_BottomDrag_V = 2131034124;
			
			// aapt resource value: 0x7f05000d
			public const int NICF_BottomShade_V = 2131034125;
			
			// aapt resource value: 0x7f050008
			public const int NICF_CropContainer_RL = 2131034120;
			
			// aapt resource value: 0x7f050013
			public const int NICF_Crop_IV = 2131034131;
			
			// aapt resource value: 0x7f050009
			public const int NICF_Diaplay_IV = 2131034121;
			
			// aapt resource value: 0x7f05000f
			public const int NICF_LeftDrag_V = 2131034127;
			
			// aapt resource value: 0x7f05000e
			public const int NICF_LeftShade_V = 2131034126;
			
			// aapt resource value: 0x7f050010
			public const int NICF_RightDrag_V = 2131034128;
			
			// aapt resource value: 0x7f050011
			public const int NICF_RightShade_V = 2131034129;
			
			// aapt resource value: 0x7f050012
			public const int NICF_Status_TV = 2131034130;
			
			// aapt resource value: 0x7f05000b
			public const int NICF_TopDrag_V = 2131034123;
			
			// aapt resource value: 0x7f05000a
			public const int NICF_TopShade_V = 2131034122;
			
			// aapt resource value: 0x7f050014
			public const int NICPA_Crop_NICPF = 2131034132;
			
			// aapt resource value: 0x7f050015
			public const int NICPA_Loading_PB = 2131034133;
			
			// aapt resource value: 0x7f05001e
			public const int NICPF_Bottom_ET = 2131034142;
			
			// aapt resource value: 0x7f05001d
			public const int NICPF_Bottom_SB = 2131034141;
			
			// aapt resource value: 0x7f050021
			public const int NICPF_Crop_B = 2131034145;
			
			// aapt resource value: 0x7f050018
			public const int NICPF_Left_ET = 2131034136;
			
			// aapt resource value: 0x7f050017
			public const int NICPF_Left_SB = 2131034135;
			
			// aapt resource value: 0x7f05001c
			public const int NICPF_Right_ET = 2131034140;
			
			// aapt resource value: 0x7f05001b
			public const int NICPF_Right_SB = 2131034139;
			
			// aapt resource value: 0x7f05001f
			public const int NICPF_Status_TV = 2131034143;
			
			// aapt resource value: 0x7f05001a
			public const int NICPF_Top_ET = 2131034138;
			
			// aapt resource value: 0x7f050019
			public const int NICPF_Top_SB = 2131034137;
			
			// aapt resource value: 0x7f050020
			public const int NICPF_Update_B = 2131034144;
			
			// aapt resource value: 0x7f050016
			public const int NICPF_ZoomIV_FL = 2131034134;
			
			// aapt resource value: 0x7f050022
			public const int NIZF_Container_RL = 2131034146;
			
			// aapt resource value: 0x7f050023
			public const int NIZF_Horizontal_SV = 2131034147;
			
			// aapt resource value: 0x7f050025
			public const int NIZF_Image_IV = 2131034149;
			
			// aapt resource value: 0x7f050024
			public const int NIZF_Vertical_SV = 2131034148;
			
			static Id()
			{
				Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Id()
			{
			}
		}
		
		public partial class Layout
		{
			
			// aapt resource value: 0x7f030000
			public const int Main = 2130903040;
			
			// aapt resource value: 0x7f030001
			public const int aldevan_image_crop_activity = 2130903041;
			
			// aapt resource value: 0x7f030002
			public const int aldevan_image_crop_fragment = 2130903042;
			
			// aapt resource value: 0x7f030003
			public const int aldevan_image_crop_precision_activity = 2130903043;
			
			// aapt resource value: 0x7f030004
			public const int aldevan_image_crop_precision_fragment = 2130903044;
			
			// aapt resource value: 0x7f030005
			public const int aldevan_image_zoom_fragment = 2130903045;
			
			static Layout()
			{
				Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Layout()
			{
			}
		}
		
		public partial class String
		{
			
			// aapt resource value: 0x7f040000
			public const int app_name = 2130968576;
			
			static String()
			{
				Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private String()
			{
			}
		}
	}
}
#pragma warning restore 1591

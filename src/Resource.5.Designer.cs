#pragma warning disable 1591

namespace Wordpress {
	
	
	public partial class Resource {
		
		public partial class Animation {
			
			// aapt resource value: 0x7f010000
			public const int abc_slide_in_bottom = 2130771968;
			
			// aapt resource value: 0x7f010001
			public const int abc_slide_out_bottom = 2130771969;
			
			// aapt resource value: 0x7f010002
			public const int fade_in = 2130771970;
			
			// aapt resource value: 0x7f010003
			public const int rotate = 2130771971;
			
			// aapt resource value: 0x7f010004
			public const int rotateanimate = 2130771972;
			
			// aapt resource value: 0x7f010005
			public const int slide_in_bottom = 2130771973;
			
			// aapt resource value: 0x7f010006
			public const int slide_out_bottom = 2130771974;
			
			static Animation() {
				Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Animation() {
			}
		}
		
		public partial class Array {
			
			// aapt resource value: 0x7f030000
			public const int tabsTitle = 2130903040;
			
			static Array() {
				Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Array() {
			}
		}
		
		public partial class Color {
			
			// aapt resource value: 0x7f060000
			public const int _c0069cb = 2131099648;
			
			// aapt resource value: 0x7f060001
			public const int _c009b63 = 2131099649;
			
			// aapt resource value: 0x7f060002
			public const int accent_color = 2131099650;
			
			// aapt resource value: 0x7f060003
			public const int app_color = 2131099651;
			
			// aapt resource value: 0x7f060004
			public const int background = 2131099652;
			
			// aapt resource value: 0x7f060005
			public const int backgroundCard = 2131099653;
			
			// aapt resource value: 0x7f060006
			public const int backgroundDark = 2131099654;
			
			// aapt resource value: 0x7f060007
			public const int backgroundLight = 2131099655;
			
			// aapt resource value: 0x7f060008
			public const int card_color = 2131099656;
			
			// aapt resource value: 0x7f060009
			public const int colorPrimary = 2131099657;
			
			// aapt resource value: 0x7f06000a
			public const int colorPrimaryDark = 2131099658;
			
			// aapt resource value: 0x7f06000b
			public const int colorWhite = 2131099659;
			
			// aapt resource value: 0x7f06000c
			public const int fab_Favorite_backColor = 2131099660;
			
			// aapt resource value: 0x7f06000d
			public const int fab_fav_border_backColor = 2131099661;
			
			// aapt resource value: 0x7f06000e
			public const int fab_fav_border_icon = 2131099662;
			
			// aapt resource value: 0x7f06000f
			public const int fab_fav_icon = 2131099663;
			
			// aapt resource value: 0x7f060010
			public const int green_800 = 2131099664;
			
			// aapt resource value: 0x7f060011
			public const int lbl_normal = 2131099665;
			
			// aapt resource value: 0x7f060012
			public const int primaryLight = 2131099666;
			
			// aapt resource value: 0x7f060013
			public const int red = 2131099667;
			
			// aapt resource value: 0x7f060014
			public const int secondaryDarkColor = 2131099668;
			
			// aapt resource value: 0x7f060015
			public const int teal = 2131099669;
			
			// aapt resource value: 0x7f060016
			public const int webview_back = 2131099670;
			
			// aapt resource value: 0x7f060017
			public const int window_background_dark = 2131099671;
		}
		
		public partial class Drawable {
			
			// aapt resource value: 0x7f080000
			public const int ImagePlaceholder = 2131230720;
			
			// aapt resource value: 0x7f080001
			public const int ImagePlacholder = 2131230721;
			
			// aapt resource value: 0x7f080002
			public const int addnewfav = 2131230722;
			
			// aapt resource value: 0x7f080003
			public const int avatar = 2131230723;
			
			// aapt resource value: 0x7f080004
			public const int ic_action_dismiss = 2131230724;
			
			// aapt resource value: 0x7f080005
			public const int ic_bookmark = 2131230725;
			
			// aapt resource value: 0x7f080006
			public const int ic_cuprun = 2131230726;
			
			// aapt resource value: 0x7f080007
			public const int ic_error = 2131230727;
			
			// aapt resource value: 0x7f080008
			public const int ic_favorite_border = 2131230728;
			
			// aapt resource value: 0x7f080009
			public const int ic_favorite_full = 2131230729;
			
			// aapt resource value: 0x7f08000a
			public const int ic_profile = 2131230730;
			
			// aapt resource value: 0x7f08000b
			public const int loading_animation = 2131230731;
			
			// aapt resource value: 0x7f08000c
			public const int loading_image = 2131230732;
			
			// aapt resource value: 0x7f08000d
			public const int no_profile_image = 2131230733;
			
			// aapt resource value: 0x7f08000e
			public const int placeHolder = 2131230734;
			
			// aapt resource value: 0x7f08000f
			public const int placeHolder_error = 2131230735;
			
			// aapt resource value: 0x7f080010
			public const int placeholder_circle = 2131230736;
			
			// aapt resource value: 0x7f080011
			public const int portrait_placeholder = 2131230737;
			
			// aapt resource value: 0x7f080012
			public const int support_media_twotone = 2131230738;
			
			static Drawable() {
				Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Drawable() {
			}
		}
		
		public partial class Font {
			
			// aapt resource value: 0x7f090000
			public const int Arabic_Bold = 2131296256;
			
			// aapt resource value: 0x7f090001
			public const int Arabic_Regular = 2131296257;
			
			// aapt resource value: 0x7f090002
			public const int bold = 2131296258;
			
			// aapt resource value: 0x7f090003
			public const int ghanim = 2131296259;
			
			// aapt resource value: 0x7f090004
			public const int hacen_algeria_bold = 2131296260;
			
			static Font() {
				Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Font() {
			}
		}
		
		public partial class Id {
			
			// aapt resource value: 0x7f0a0000
			public const int Author = 2131361792;
			
			// aapt resource value: 0x7f0a0001
			public const int AuthorLayout = 2131361793;
			
			// aapt resource value: 0x7f0a0002
			public const int CommentsRecyler = 2131361794;
			
			// aapt resource value: 0x7f0a0003
			public const int Ctv_comment = 2131361795;
			
			// aapt resource value: 0x7f0a0004
			public const int Ctv_content = 2131361796;
			
			// aapt resource value: 0x7f0a0005
			public const int Ctv_count_like = 2131361797;
			
			// aapt resource value: 0x7f0a0006
			public const int Ctv_date = 2131361798;
			
			// aapt resource value: 0x7f0a0007
			public const int Ctv_name = 2131361799;
			
			// aapt resource value: 0x7f0a0008
			public const int HorizontalList = 2131361800;
			
			// aapt resource value: 0x7f0a0009
			public const int Linear = 2131361801;
			
			// aapt resource value: 0x7f0a0022
			public const int MatchDetails = 2131361826;
			
			// aapt resource value: 0x7f0a0024
			public const int MatchStadium = 2131361828;
			
			// aapt resource value: 0x7f0a0025
			public const int MatchTime = 2131361829;
			
			// aapt resource value: 0x7f0a002c
			public const int OutCome = 2131361836;
			
			// aapt resource value: 0x7f0a002d
			public const int RootView = 2131361837;
			
			// aapt resource value: 0x7f0a002e
			public const int Splash_mySlogan = 2131361838;
			
			// aapt resource value: 0x7f0a002f
			public const int Splash_name = 2131361839;
			
			// aapt resource value: 0x7f0a0044
			public const int TeamOne = 2131361860;
			
			// aapt resource value: 0x7f0a0045
			public const int TeamOnePic = 2131361861;
			
			// aapt resource value: 0x7f0a0046
			public const int TeamTwo = 2131361862;
			
			// aapt resource value: 0x7f0a0047
			public const int TeamTwoPic = 2131361863;
			
			// aapt resource value: 0x7f0a0048
			public const int acquisition = 2131361864;
			
			// aapt resource value: 0x7f0a0049
			public const int action_now = 2131361865;
			
			// aapt resource value: 0x7f0a004a
			public const int action_picker = 2131361866;
			
			// aapt resource value: 0x7f0a004b
			public const int action_search = 2131361867;
			
			// aapt resource value: 0x7f0a004c
			public const int action_speaker = 2131361868;
			
			// aapt resource value: 0x7f0a004d
			public const int action_today = 2131361869;
			
			// aapt resource value: 0x7f0a004e
			public const int action_tomorrow = 2131361870;
			
			// aapt resource value: 0x7f0a004f
			public const int action_yesterday = 2131361871;
			
			// aapt resource value: 0x7f0a0050
			public const int adView = 2131361872;
			
			// aapt resource value: 0x7f0a0051
			public const int ad_view = 2131361873;
			
			// aapt resource value: 0x7f0a0052
			public const int ad_view_card = 2131361874;
			
			// aapt resource value: 0x7f0a0053
			public const int addfavorite = 2131361875;
			
			// aapt resource value: 0x7f0a0054
			public const int adsCard = 2131361876;
			
			// aapt resource value: 0x7f0a0055
			public const int adsCardView = 2131361877;
			
			// aapt resource value: 0x7f0a0056
			public const int appBar = 2131361878;
			
			// aapt resource value: 0x7f0a0057
			public const int appbar_date = 2131361879;
			
			// aapt resource value: 0x7f0a0058
			public const int appbar_title = 2131361880;
			
			// aapt resource value: 0x7f0a0059
			public const int articleImageView = 2131361881;
			
			// aapt resource value: 0x7f0a005a
			public const int author = 2131361882;
			
			// aapt resource value: 0x7f0a005b
			public const int bannerAdView = 2131361883;
			
			// aapt resource value: 0x7f0a005c
			public const int barChartTwo = 2131361884;
			
			// aapt resource value: 0x7f0a005d
			public const int body = 2131361885;
			
			// aapt resource value: 0x7f0a005e
			public const int bookImage = 2131361886;
			
			// aapt resource value: 0x7f0a005f
			public const int browser = 2131361887;
			
			// aapt resource value: 0x7f0a0060
			public const int btnMore = 2131361888;
			
			// aapt resource value: 0x7f0a0061
			public const int btnRetry = 2131361889;
			
			// aapt resource value: 0x7f0a0062
			public const int cardListView = 2131361890;
			
			// aapt resource value: 0x7f0a0063
			public const int cardMessage = 2131361891;
			
			// aapt resource value: 0x7f0a0064
			public const int cardView = 2131361892;
			
			// aapt resource value: 0x7f0a0065
			public const int cardViewMessage = 2131361893;
			
			// aapt resource value: 0x7f0a0066
			public const int card_message = 2131361894;
			
			// aapt resource value: 0x7f0a0067
			public const int card_view2 = 2131361895;
			
			// aapt resource value: 0x7f0a0068
			public const int card_view_message = 2131361896;
			
			// aapt resource value: 0x7f0a0069
			public const int circleImageView = 2131361897;
			
			// aapt resource value: 0x7f0a006a
			public const int circle_image = 2131361898;
			
			// aapt resource value: 0x7f0a006b
			public const int collapsing_toolbar = 2131361899;
			
			// aapt resource value: 0x7f0a006c
			public const int comment = 2131361900;
			
			// aapt resource value: 0x7f0a006d
			public const int container = 2131361901;
			
			// aapt resource value: 0x7f0a006e
			public const int copy_text = 2131361902;
			
			// aapt resource value: 0x7f0a006f
			public const int count_tv = 2131361903;
			
			// aapt resource value: 0x7f0a0070
			public const int customers_list = 2131361904;
			
			// aapt resource value: 0x7f0a0071
			public const int detailRecyle = 2131361905;
			
			// aapt resource value: 0x7f0a0072
			public const int drawer_dcmscreen = 2131361906;
			
			// aapt resource value: 0x7f0a0073
			public const int editText_postLimit = 2131361907;
			
			// aapt resource value: 0x7f0a0074
			public const int errorMessage = 2131361908;
			
			// aapt resource value: 0x7f0a0075
			public const int errorMessageBody = 2131361909;
			
			// aapt resource value: 0x7f0a0076
			public const int errorMessages = 2131361910;
			
			// aapt resource value: 0x7f0a0077
			public const int exitBtn = 2131361911;
			
			// aapt resource value: 0x7f0a0078
			public const int fab_buton_send = 2131361912;
			
			// aapt resource value: 0x7f0a0079
			public const int fav = 2131361913;
			
			// aapt resource value: 0x7f0a007a
			public const int fragment_container = 2131361914;
			
			// aapt resource value: 0x7f0a007b
			public const int grid1 = 2131361915;
			
			// aapt resource value: 0x7f0a007c
			public const int grid2 = 2131361916;
			
			// aapt resource value: 0x7f0a007d
			public const int grid3 = 2131361917;
			
			// aapt resource value: 0x7f0a007e
			public const int hLinear = 2131361918;
			
			// aapt resource value: 0x7f0a007f
			public const int hRecycle = 2131361919;
			
			// aapt resource value: 0x7f0a0080
			public const int hTitle = 2131361920;
			
			// aapt resource value: 0x7f0a0081
			public const int home_frame = 2131361921;
			
			// aapt resource value: 0x7f0a0082
			public const int imageView = 2131361922;
			
			// aapt resource value: 0x7f0a0083
			public const int imgSymbol = 2131361923;
			
			// aapt resource value: 0x7f0a0084
			public const int itemAuthor = 2131361924;
			
			// aapt resource value: 0x7f0a0085
			public const int itemAvatar = 2131361925;
			
			// aapt resource value: 0x7f0a0086
			public const int itemCategoryTitle = 2131361926;
			
			// aapt resource value: 0x7f0a0087
			public const int itemOptions = 2131361927;
			
			// aapt resource value: 0x7f0a0088
			public const int itemPubDate = 2131361928;
			
			// aapt resource value: 0x7f0a0089
			public const int itemTitle = 2131361929;
			
			// aapt resource value: 0x7f0a008a
			public const int iv_profile_pic = 2131361930;
			
			// aapt resource value: 0x7f0a008b
			public const int japan_name_txt = 2131361931;
			
			// aapt resource value: 0x7f0a008c
			public const int japan_symbol_img = 2131361932;
			
			// aapt resource value: 0x7f0a008d
			public const int korea_name_txt = 2131361933;
			
			// aapt resource value: 0x7f0a008e
			public const int korea_symbol_img = 2131361934;
			
			// aapt resource value: 0x7f0a0150
			public const int leagueName = 2131362128;
			
			// aapt resource value: 0x7f0a0151
			public const int loader = 2131362129;
			
			// aapt resource value: 0x7f0a0152
			public const int mAdView = 2131362130;
			
			// aapt resource value: 0x7f0a0153
			public const int mAndroidList = 2131362131;
			
			// aapt resource value: 0x7f0a0154
			public const int mNavigationView = 2131362132;
			
			// aapt resource value: 0x7f0a0155
			public const int mShimmerLayout = 2131362133;
			
			// aapt resource value: 0x7f0a0156
			public const int mainCard = 2131362134;
			
			// aapt resource value: 0x7f0a0157
			public const int mainRecyclerView = 2131362135;
			
			// aapt resource value: 0x7f0a0158
			public const int materialToolbar = 2131362136;
			
			// aapt resource value: 0x7f0a0159
			public const int menu_search = 2131362137;
			
			// aapt resource value: 0x7f0a015a
			public const int moreButton = 2131362138;
			
			// aapt resource value: 0x7f0a015b
			public const int msgView = 2131362139;
			
			// aapt resource value: 0x7f0a015c
			public const int myComments = 2131362140;
			
			// aapt resource value: 0x7f0a015d
			public const int myDislikes = 2131362141;
			
			// aapt resource value: 0x7f0a015e
			public const int myLikes = 2131362142;
			
			// aapt resource value: 0x7f0a015f
			public const int myMessage = 2131362143;
			
			// aapt resource value: 0x7f0a0160
			public const int myTxt2Info = 2131362144;
			
			// aapt resource value: 0x7f0a0161
			public const int myTxt2Share = 2131362145;
			
			// aapt resource value: 0x7f0a0162
			public const int myVidTitle = 2131362146;
			
			// aapt resource value: 0x7f0a0163
			public const int myViews = 2131362147;
			
			// aapt resource value: 0x7f0a0164
			public const int nav_about = 2131362148;
			
			// aapt resource value: 0x7f0a0165
			public const int nav_category = 2131362149;
			
			// aapt resource value: 0x7f0a0166
			public const int nav_email = 2131362150;
			
			// aapt resource value: 0x7f0a0167
			public const int nav_home = 2131362151;
			
			// aapt resource value: 0x7f0a0168
			public const int nav_link_other_app = 2131362152;
			
			// aapt resource value: 0x7f0a0169
			public const int nav_post_by_author = 2131362153;
			
			// aapt resource value: 0x7f0a016a
			public const int nav_rate_us = 2131362154;
			
			// aapt resource value: 0x7f0a016b
			public const int nav_scory = 2131362155;
			
			// aapt resource value: 0x7f0a016c
			public const int nav_setting = 2131362156;
			
			// aapt resource value: 0x7f0a016d
			public const int nav_share = 2131362157;
			
			// aapt resource value: 0x7f0a016e
			public const int nav_update = 2131362158;
			
			// aapt resource value: 0x7f0a016f
			public const int nav_video = 2131362159;
			
			// aapt resource value: 0x7f0a0170
			public const int navigation_host = 2131362160;
			
			// aapt resource value: 0x7f0a0171
			public const int nbComments = 2131362161;
			
			// aapt resource value: 0x7f0a0172
			public const int pauseBtn = 2131362162;
			
			// aapt resource value: 0x7f0a0173
			public const int progress = 2131362163;
			
			// aapt resource value: 0x7f0a0174
			public const int progressBar1 = 2131362164;
			
			// aapt resource value: 0x7f0a0175
			public const int publish = 2131362165;
			
			// aapt resource value: 0x7f0a0176
			public const int rad_sa = 2131362166;
			
			// aapt resource value: 0x7f0a0177
			public const int rad_world = 2131362167;
			
			// aapt resource value: 0x7f0a0178
			public const int recyclerId = 2131362168;
			
			// aapt resource value: 0x7f0a0179
			public const int recyclerView = 2131362169;
			
			// aapt resource value: 0x7f0a017a
			public const int recyclerViewSub = 2131362170;
			
			// aapt resource value: 0x7f0a017b
			public const int recycler_view1 = 2131362171;
			
			// aapt resource value: 0x7f0a017c
			public const int recyler = 2131362172;
			
			// aapt resource value: 0x7f0a017d
			public const int relatedcard = 2131362173;
			
			// aapt resource value: 0x7f0a017e
			public const int relatedrecycle = 2131362174;
			
			// aapt resource value: 0x7f0a017f
			public const int reload = 2131362175;
			
			// aapt resource value: 0x7f0a0180
			public const int res = 2131362176;
			
			// aapt resource value: 0x7f0a0181
			public const int root = 2131362177;
			
			// aapt resource value: 0x7f0a0182
			public const int rootView = 2131362178;
			
			// aapt resource value: 0x7f0a0183
			public const int rootview = 2131362179;
			
			// aapt resource value: 0x7f0a0184
			public const int saveSize = 2131362180;
			
			// aapt resource value: 0x7f0a0185
			public const int save_post = 2131362181;
			
			// aapt resource value: 0x7f0a0186
			public const int settings_minusBtn = 2131362182;
			
			// aapt resource value: 0x7f0a0187
			public const int settings_plusBtn = 2131362183;
			
			// aapt resource value: 0x7f0a0188
			public const int shared = 2131362184;
			
			// aapt resource value: 0x7f0a0189
			public const int shimmerEffect = 2131362185;
			
			// aapt resource value: 0x7f0a018a
			public const int shimmerEffectTwo = 2131362186;
			
			// aapt resource value: 0x7f0a018b
			public const int shimmer_text = 2131362187;
			
			// aapt resource value: 0x7f0a018c
			public const int shimmer_view_container = 2131362188;
			
			// aapt resource value: 0x7f0a018d
			public const int shimmer_view_containerSub = 2131362189;
			
			// aapt resource value: 0x7f0a018e
			public const int sizeBar = 2131362190;
			
			// aapt resource value: 0x7f0a018f
			public const int sizeValue = 2131362191;
			
			// aapt resource value: 0x7f0a0190
			public const int speak = 2131362192;
			
			// aapt resource value: 0x7f0a0191
			public const int startBtn = 2131362193;
			
			// aapt resource value: 0x7f0a0192
			public const int subject = 2131362194;
			
			// aapt resource value: 0x7f0a0193
			public const int tab_layout = 2131362195;
			
			// aapt resource value: 0x7f0a0194
			public const int tableLayout = 2131362196;
			
			// aapt resource value: 0x7f0a0195
			public const int tabs = 2131362197;
			
			// aapt resource value: 0x7f0a0196
			public const int thumbnail = 2131362198;
			
			// aapt resource value: 0x7f0a0197
			public const int title = 2131362199;
			
			// aapt resource value: 0x7f0a0198
			public const int toggleButton_bigCards = 2131362200;
			
			// aapt resource value: 0x7f0a0199
			public const int toggleButton_enable_notif_sound = 2131362201;
			
			// aapt resource value: 0x7f0a019a
			public const int toggleButton_enable_notif_vibrate = 2131362202;
			
			// aapt resource value: 0x7f0a019b
			public const int toggleButton_notification = 2131362203;
			
			// aapt resource value: 0x7f0a019c
			public const int toggleButton_swipeRight = 2131362204;
			
			// aapt resource value: 0x7f0a019d
			public const int toggleButton_themeMode = 2131362205;
			
			// aapt resource value: 0x7f0a019e
			public const int toggleButton_wifiOnly = 2131362206;
			
			// aapt resource value: 0x7f0a019f
			public const int toolbar = 2131362207;
			
			// aapt resource value: 0x7f0a01a0
			public const int topHeader = 2131362208;
			
			// aapt resource value: 0x7f0a01a1
			public const int trans = 2131362209;
			
			// aapt resource value: 0x7f0a01a2
			public const int trans1 = 2131362210;
			
			// aapt resource value: 0x7f0a01a3
			public const int trans2 = 2131362211;
			
			// aapt resource value: 0x7f0a01a4
			public const int trans3 = 2131362212;
			
			// aapt resource value: 0x7f0a01a5
			public const int trans4 = 2131362213;
			
			// aapt resource value: 0x7f0a01a6
			public const int tvRetry = 2131362214;
			
			// aapt resource value: 0x7f0a01a7
			public const int tv_header_line_1 = 2131362215;
			
			// aapt resource value: 0x7f0a01a8
			public const int tv_header_line_2 = 2131362216;
			
			// aapt resource value: 0x7f0a01a9
			public const int tv_name = 2131362217;
			
			// aapt resource value: 0x7f0a01aa
			public const int tvmessageTitle = 2131362218;
			
			// aapt resource value: 0x7f0a01ab
			public const int txtAuthor = 2131362219;
			
			// aapt resource value: 0x7f0a01ac
			public const int txtButton = 2131362220;
			
			// aapt resource value: 0x7f0a01ad
			public const int txtCounters = 2131362221;
			
			// aapt resource value: 0x7f0a01ae
			public const int txtData = 2131362222;
			
			// aapt resource value: 0x7f0a01af
			public const int txtDate = 2131362223;
			
			// aapt resource value: 0x7f0a01b0
			public const int txtMessage = 2131362224;
			
			// aapt resource value: 0x7f0a01b1
			public const int txtMessge = 2131362225;
			
			// aapt resource value: 0x7f0a01b2
			public const int txtPlayerName = 2131362226;
			
			// aapt resource value: 0x7f0a01b3
			public const int txtProfileName = 2131362227;
			
			// aapt resource value: 0x7f0a01b4
			public const int txtTime = 2131362228;
			
			// aapt resource value: 0x7f0a01b5
			public const int txtVdTitle = 2131362229;
			
			// aapt resource value: 0x7f0a01b6
			public const int txtView = 2131362230;
			
			// aapt resource value: 0x7f0a01b7
			public const int txt_AttacksOne = 2131362231;
			
			// aapt resource value: 0x7f0a01b8
			public const int txt_AttacksTwo = 2131362232;
			
			// aapt resource value: 0x7f0a01b9
			public const int txt_Button = 2131362233;
			
			// aapt resource value: 0x7f0a01ba
			public const int txt_Corner_kicksOne = 2131362234;
			
			// aapt resource value: 0x7f0a01bb
			public const int txt_Corner_kicksTwo = 2131362235;
			
			// aapt resource value: 0x7f0a01bc
			public const int txt_ErrorsOne = 2131362236;
			
			// aapt resource value: 0x7f0a01bd
			public const int txt_ErrorsTwo = 2131362237;
			
			// aapt resource value: 0x7f0a01be
			public const int txt_Infiltration_casesOne = 2131362238;
			
			// aapt resource value: 0x7f0a01bf
			public const int txt_Infiltration_casesTwo = 2131362239;
			
			// aapt resource value: 0x7f0a01c0
			public const int txt_Massege = 2131362240;
			
			// aapt resource value: 0x7f0a01c1
			public const int txt_Serous_attacksOne = 2131362241;
			
			// aapt resource value: 0x7f0a01c2
			public const int txt_Serous_attacksTwo = 2131362242;
			
			// aapt resource value: 0x7f0a01c3
			public const int txt_Shots_on_goalOne = 2131362243;
			
			// aapt resource value: 0x7f0a01c4
			public const int txt_Shots_on_goalTwo = 2131362244;
			
			// aapt resource value: 0x7f0a01c5
			public const int txt_appName = 2131362245;
			
			// aapt resource value: 0x7f0a01c6
			public const int txt_button = 2131362246;
			
			// aapt resource value: 0x7f0a01c7
			public const int txt_cat = 2131362247;
			
			// aapt resource value: 0x7f0a01c8
			public const int txt_content = 2131362248;
			
			// aapt resource value: 0x7f0a01c9
			public const int txt_date = 2131362249;
			
			// aapt resource value: 0x7f0a01ca
			public const int txt_message = 2131362250;
			
			// aapt resource value: 0x7f0a01cb
			public const int txt_name = 2131362251;
			
			// aapt resource value: 0x7f0a01cc
			public const int txt_resultsTwo = 2131362252;
			
			// aapt resource value: 0x7f0a01cd
			public const int txt_timeCard = 2131362253;
			
			// aapt resource value: 0x7f0a01ce
			public const int txt_version = 2131362254;
			
			// aapt resource value: 0x7f0a01cf
			public const int txtset = 2131362255;
			
			// aapt resource value: 0x7f0a01d0
			public const int vClickHolder = 2131362256;
			
			// aapt resource value: 0x7f0a01d1
			public const int videoImage = 2131362257;
			
			// aapt resource value: 0x7f0a01d2
			public const int viewShimmerText = 2131362258;
			
			// aapt resource value: 0x7f0a01d3
			public const int view_pager = 2131362259;
			
			// aapt resource value: 0x7f0a01d4
			public const int wc = 2131362260;
			
			// aapt resource value: 0x7f0a01d5
			public const int webView = 2131362261;
			
			// aapt resource value: 0x7f0a01d6
			public const int webView1 = 2131362262;
			
			// aapt resource value: 0x7f0a01d7
			public const int wvDescription = 2131362263;
			
			static Id() {
				Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Id() {
			}
		}
		
		public partial class Layout {
			
			// aapt resource value: 0x7f0d0000
			public const int BottomSheetComments = 2131558400;
			
			// aapt resource value: 0x7f0d0001
			public const int CommmentsSheetDesign = 2131558401;
			
			// aapt resource value: 0x7f0d0002
			public const int DeepLink = 2131558402;
			
			// aapt resource value: 0x7f0d0003
			public const int DetailProfileLayout = 2131558403;
			
			// aapt resource value: 0x7f0d0004
			public const int FavoriteCard = 2131558404;
			
			// aapt resource value: 0x7f0d0005
			public const int FavoriteCard2 = 2131558405;
			
			// aapt resource value: 0x7f0d0006
			public const int FontSize = 2131558406;
			
			// aapt resource value: 0x7f0d0007
			public const int MainCardPhone = 2131558407;
			
			// aapt resource value: 0x7f0d0008
			public const int MainCardTablet = 2131558408;
			
			// aapt resource value: 0x7f0d0009
			public const int NewsSliderScreen = 2131558409;
			
			// aapt resource value: 0x7f0d000a
			public const int R_videos = 2131558410;
			
			// aapt resource value: 0x7f0d000b
			public const int RecycleLargeCard = 2131558411;
			
			// aapt resource value: 0x7f0d000c
			public const int Rssdetails = 2131558412;
			
			// aapt resource value: 0x7f0d000d
			public const int SplashScreen = 2131558413;
			
			// aapt resource value: 0x7f0d000e
			public const int SubComments = 2131558414;
			
			// aapt resource value: 0x7f0d000f
			public const int VidCommentCardview = 2131558415;
			
			// aapt resource value: 0x7f0d0010
			public const int VideoPlayer_Layout = 2131558416;
			
			// aapt resource value: 0x7f0d0011
			public const int activity_newsslider = 2131558417;
			
			// aapt resource value: 0x7f0d0012
			public const int bottom_sheet_viddesc = 2131558418;
			
			// aapt resource value: 0x7f0d0013
			public const int card_categorie = 2131558419;
			
			// aapt resource value: 0x7f0d0014
			public const int dashboardscreen = 2131558420;
			
			// aapt resource value: 0x7f0d0015
			public const int favorite = 2131558421;
			
			// aapt resource value: 0x7f0d0016
			public const int fragment_about = 2131558422;
			
			// aapt resource value: 0x7f0d0017
			public const int fragment_categories = 2131558423;
			
			// aapt resource value: 0x7f0d0018
			public const int fragment_live_scores = 2131558424;
			
			// aapt resource value: 0x7f0d0019
			public const int fragment_mail = 2131558425;
			
			// aapt resource value: 0x7f0d001a
			public const int fragment_news = 2131558426;
			
			// aapt resource value: 0x7f0d001b
			public const int fragment_settings = 2131558427;
			
			// aapt resource value: 0x7f0d001c
			public const int fragment_speech = 2131558428;
			
			// aapt resource value: 0x7f0d001d
			public const int fragment_user = 2131558429;
			
			// aapt resource value: 0x7f0d001e
			public const int item_cardfeedview = 2131558430;
			
			// aapt resource value: 0x7f0d001f
			public const int item_user_view = 2131558431;
			
			// aapt resource value: 0x7f0d003a
			public const int live_score_card = 2131558458;
			
			// aapt resource value: 0x7f0d003b
			public const int nav_header = 2131558459;
			
			// aapt resource value: 0x7f0d003c
			public const int score_details_card_view = 2131558460;
			
			// aapt resource value: 0x7f0d003d
			public const int scores_details = 2131558461;
			
			// aapt resource value: 0x7f0d003e
			public const int video_view = 2131558462;
			
			static Layout() {
				Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Layout() {
			}
		}
		
		public partial class Menu {
			
			// aapt resource value: 0x7f0f0000
			public const int MainMenu = 2131689472;
			
			// aapt resource value: 0x7f0f0001
			public const int RssMenu = 2131689473;
			
			// aapt resource value: 0x7f0f0002
			public const int drawer_menu = 2131689474;
			
			// aapt resource value: 0x7f0f0003
			public const int home = 2131689475;
			
			// aapt resource value: 0x7f0f0004
			public const int popupMenu = 2131689476;
			
			// aapt resource value: 0x7f0f0005
			public const int scores = 2131689477;
			
			// aapt resource value: 0x7f0f0006
			public const int search_item = 2131689478;
			
			static Menu() {
				Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Menu() {
			}
		}
		
		public partial class Mipmap {
			
			// aapt resource value: 0x7f100000
			public const int error = 2131755008;
			
			// aapt resource value: 0x7f100001
			public const int ic_empty_list = 2131755009;
			
			// aapt resource value: 0x7f100002
			public const int ic_image_placeholder = 2131755010;
			
			// aapt resource value: 0x7f100003
			public const int ic_launcher = 2131755011;
			
			// aapt resource value: 0x7f100004
			public const int ic_placeholder_video = 2131755012;
			
			// aapt resource value: 0x7f100005
			public const int logo = 2131755013;
			
			// aapt resource value: 0x7f100006
			public const int placeholder = 2131755014;
			
			static Mipmap() {
				Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Mipmap() {
			}
		}
		
		public partial class String {
			
			// aapt resource value: 0x7f130000
			public const int ARTICLE_PAGE = 2131951616;
			
			// aapt resource value: 0x7f130001
			public const int AddBookmark = 2131951617;
			
			// aapt resource value: 0x7f130002
			public const int ArialCE = 2131951618;
			
			// aapt resource value: 0x7f130003
			public const int Authors = 2131951619;
			
			// aapt resource value: 0x7f130004
			public const int BlogspotSiteUrl = 2131951620;
			
			// aapt resource value: 0x7f130005
			public const int BookMarkNotAdded = 2131951621;
			
			// aapt resource value: 0x7f130006
			public const int Categories = 2131951622;
			
			// aapt resource value: 0x7f130007
			public const int DefaultImage = 2131951623;
			
			// aapt resource value: 0x7f130008
			public const int Error_LostConnection = 2131951624;
			
			// aapt resource value: 0x7f130009
			public const int Error_NoData = 2131951625;
			
			// aapt resource value: 0x7f13000a
			public const int Error_RetryConnection = 2131951626;
			
			// aapt resource value: 0x7f13000b
			public const int Error_SslConnection = 2131951627;
			
			// aapt resource value: 0x7f13000c
			public const int FontBold = 2131951628;
			
			// aapt resource value: 0x7f13000d
			public const int GooglePlus_Api_Key = 2131951629;
			
			// aapt resource value: 0x7f13000e
			public const int InstertitialAd = 2131951630;
			
			// aapt resource value: 0x7f13000f
			public const int ItemDeleted = 2131951631;
			
			// aapt resource value: 0x7f130010
			public const int JF_Arabic = 2131951632;
			
			// aapt resource value: 0x7f130011
			public const int Lang = 2131951633;
			
			// aapt resource value: 0x7f130012
			public const int Lang_NoComments = 2131951634;
			
			// aapt resource value: 0x7f130013
			public const int Lang_NoInternet = 2131951635;
			
			// aapt resource value: 0x7f130014
			public const int Lbl_CheckYourInternetConnection = 2131951636;
			
			// aapt resource value: 0x7f130015
			public const int Lbl_Font = 2131951637;
			
			// aapt resource value: 0x7f130016
			public const int Lbl_ReportProblem = 2131951638;
			
			// aapt resource value: 0x7f130017
			public const int Lbl_Someting_went_wrong_try_again_later = 2131951639;
			
			// aapt resource value: 0x7f130018
			public const int Lbl_check_wifi = 2131951640;
			
			// aapt resource value: 0x7f130019
			public const int LiveScores = 2131951641;
			
			// aapt resource value: 0x7f13001a
			public const int LocalAuthor = 2131951642;
			
			// aapt resource value: 0x7f13001b
			public const int NewsTitle = 2131951643;
			
			// aapt resource value: 0x7f13001c
			public const int RemoveBookmark = 2131951644;
			
			// aapt resource value: 0x7f13001d
			public const int SectionLink = 2131951645;
			
			// aapt resource value: 0x7f13001e
			public const int Site = 2131951646;
			
			// aapt resource value: 0x7f13001f
			public const int SuccessfulAdd = 2131951647;
			
			// aapt resource value: 0x7f130020
			public const int SuccessfulDelete = 2131951648;
			
			// aapt resource value: 0x7f130021
			public const int Videos = 2131951649;
			
			// aapt resource value: 0x7f130022
			public const int Website = 2131951650;
			
			// aapt resource value: 0x7f130023
			public const int WordpressSiteUrl = 2131951651;
			
			// aapt resource value: 0x7f130024
			public const int YouTubeChannelId = 2131951652;
			
			// aapt resource value: 0x7f130025
			public const int about = 2131951653;
			
			// aapt resource value: 0x7f130026
			public const int ads_id_reward_video = 2131951654;
			
			// aapt resource value: 0x7f130027
			public const int app_name = 2131951655;
			
			// aapt resource value: 0x7f130028
			public const int application_restored = 2131951656;
			
			// aapt resource value: 0x7f130029
			public const int banner_ad_unit_id = 2131951657;
			
			// aapt resource value: 0x7f13002a
			public const int button_cancel = 2131951658;
			
			// aapt resource value: 0x7f13002b
			public const int categories = 2131951659;
			
			// aapt resource value: 0x7f13002c
			public const int category = 2131951660;
			
			// aapt resource value: 0x7f13002d
			public const int closeDrawer = 2131951661;
			
			// aapt resource value: 0x7f13002e
			public const int create_new = 2131951662;
			
			// aapt resource value: 0x7f13002f
			public const int customfonttype = 2131951663;
			
			// aapt resource value: 0x7f130030
			public const int dashboard = 2131951664;
			
			// aapt resource value: 0x7f130031
			public const int deleted = 2131951665;
			
			// aapt resource value: 0x7f130032
			public const int download_right_now = 2131951666;
			
			// aapt resource value: 0x7f130033
			public const int download_the_game_from = 2131951667;
			
			// aapt resource value: 0x7f130034
			public const int email = 2131951668;
			
			// aapt resource value: 0x7f130035
			public const int empty_result = 2131951669;
			
			// aapt resource value: 0x7f130036
			public const int erroe = 2131951670;
			
			// aapt resource value: 0x7f130037
			public const int error_connectgrapiv3_txt = 2131951671;
			
			// aapt resource value: 0x7f130038
			public const int error_noComments = 2131951672;
			
			// aapt resource value: 0x7f130039
			public const int font_bold = 2131951673;
			
			// aapt resource value: 0x7f13003a
			public const int font_medium = 2131951674;
			
			// aapt resource value: 0x7f13003b
			public const int fonts_nameBold = 2131951675;
			
			// aapt resource value: 0x7f13003c
			public const int fonts_nameLight = 2131951676;
			
			// aapt resource value: 0x7f13003d
			public const int foot_txt = 2131951677;
			
			// aapt resource value: 0x7f13003e
			public const int interstitial = 2131951678;
			
			// aapt resource value: 0x7f13003f
			public const int interstitial_ad_unit_id = 2131951679;
			
			// aapt resource value: 0x7f130040
			public const int lang = 2131951680;
			
			// aapt resource value: 0x7f130041
			public const int lato_bold = 2131951681;
			
			// aapt resource value: 0x7f130042
			public const int lbl_no_descrip = 2131951682;
			
			// aapt resource value: 0x7f130043
			public const int lbl_retry = 2131951683;
			
			// aapt resource value: 0x7f130044
			public const int logout_approve = 2131951684;
			
			// aapt resource value: 0x7f1300c6
			public const int match_details = 2131951814;
			
			// aapt resource value: 0x7f1300c7
			public const int message_poor_connecttion = 2131951815;
			
			// aapt resource value: 0x7f1300c8
			public const int msg_check_youre_connected_to_the_Internet = 2131951816;
			
			// aapt resource value: 0x7f1300c9
			public const int msg_no_Videos = 2131951817;
			
			// aapt resource value: 0x7f1300ca
			public const int msg_youtube_available = 2131951818;
			
			// aapt resource value: 0x7f1300cb
			public const int nav_header_desc = 2131951819;
			
			// aapt resource value: 0x7f1300cc
			public const int networkOff = 2131951820;
			
			// aapt resource value: 0x7f1300cd
			public const int network_connect_faile = 2131951821;
			
			// aapt resource value: 0x7f1300ce
			public const int network_error = 2131951822;
			
			// aapt resource value: 0x7f1300cf
			public const int new_article = 2131951823;
			
			// aapt resource value: 0x7f1300d0
			public const int noComment = 2131951824;
			
			// aapt resource value: 0x7f1300d1
			public const int noContent = 2131951825;
			
			// aapt resource value: 0x7f1300d2
			public const int no_channels = 2131951826;
			
			// aapt resource value: 0x7f1300d3
			public const int no_result = 2131951827;
			
			// aapt resource value: 0x7f1300d4
			public const int no_update = 2131951828;
			
			// aapt resource value: 0x7f1300d5
			public const int openDrawer = 2131951829;
			
			// aapt resource value: 0x7f1300d6
			public const int post_by_auther = 2131951830;
			
			// aapt resource value: 0x7f1300d7
			public const int removedFavorites = 2131951831;
			
			// aapt resource value: 0x7f1300d8
			public const int rewarded_ad_unit_id = 2131951832;
			
			// aapt resource value: 0x7f1300d9
			public const int saveFavorites = 2131951833;
			
			// aapt resource value: 0x7f1300da
			public const int setting = 2131951834;
			
			// aapt resource value: 0x7f1300db
			public const int sportAndArts = 2131951835;
			
			// aapt resource value: 0x7f1300dc
			public const int textFileName = 2131951836;
			
			// aapt resource value: 0x7f1300dd
			public const int text_connection_error = 2131951837;
			
			// aapt resource value: 0x7f1300de
			public const int text_error_connection = 2131951838;
			
			// aapt resource value: 0x7f1300df
			public const int there_is_no_tag = 2131951839;
			
			// aapt resource value: 0x7f1300e0
			public const int typeFaceBold = 2131951840;
			
			// aapt resource value: 0x7f1300e1
			public const int validation_not_empty = 2131951841;
			
			// aapt resource value: 0x7f1300e2
			public const int warning = 2131951842;
			
			// aapt resource value: 0x7f1300e3
			public const int website_url = 2131951843;
			
			// aapt resource value: 0x7f1300e4
			public const int wp_share = 2131951844;
			
			// aapt resource value: 0x7f1300e5
			public const int wpnews_views = 2131951845;
			
			// aapt resource value: 0x7f1300e6
			public const int yes_ques = 2131951846;
			
			static String() {
				Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private String() {
			}
		}
		
		public partial class Style {
			
			// aapt resource value: 0x7f140000
			public const int MyAlertDialogTheme = 2132017152;
			
			// aapt resource value: 0x7f140001
			public const int NavigationViewStyle = 2132017153;
			
			// aapt resource value: 0x7f140002
			public const int SplashTheme = 2132017154;
			
			// aapt resource value: 0x7f140003
			public const int Theme_MyTheme = 2132017155;
			
			// aapt resource value: 0x7f140004
			public const int Theme_MyTheme_NoActionBar = 2132017156;
			
			// aapt resource value: 0x7f140005
			public const int Theme_MyTheme_NoActionBar_TransparentStatus = 2132017157;
		}
	}
}
#pragma warning restore 1591

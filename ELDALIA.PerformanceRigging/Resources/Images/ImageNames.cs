/*
 * Maps each ribbon feature to the file name of an embedded image, so callers refer to icons by
 * property rather than by literal string. ResourceImage.GetIcon turns a name into a manifest
 * resource name by prefixing the resources namespace and "Images.Icons.", and that lookup is
 * case-sensitive, so each string here must match an embedded file exactly. Most features come as a
 * large and a small pair, the small one usually carrying a _16x16 suffix, and LinesetPanel hands
 * these pairs to its button data as IconImageName and SmallIconImageName.
 */
namespace ELDALIA.PerformanceRigging.Resources.Images
{
    /// <summary>
    /// Provides access to image filenames used throughout the Revit shared controls
    /// </summary>
    public static class ImageNames
    {
        // ------------------ generic
        public static string BlankButton
        {
            // Getters return constant literals, so renaming an embedded image needs only its
            // string changed here for callers that go through these properties.
            get { return "blank_button.png"; }
        }
        public static string BlankButtonSmall
        {
            // Small variant of BlankButton; SettingsRibbonPanel gives this pair to the Settings
            // button.
            get { return "blank_button_16x16.png"; }
        }
        public static string BlankButtonNo
        {
            get { return "blank_button_no.png"; }
        }

                

        public static string CheckMarkSmall
        {
            get { return "checkmark_16x16.png"; }
        }

        /// <summary>
        /// NumberSignIconShowSmall and NumberSignIconHideSmall form a show/hide pair, the hide file
        /// marked by the _no suffix as in BlankButtonNo.
        /// </summary>
        public static string NumberSignIconShowSmall
        {
            get { return "number_16x16.png"; }
        }

        public static string NumberSignIconHideSmall
        {
            get { return "number_no_16x16.png"; }
        }

        // about
        public static string AboutIcon
        {
            get { return "pb_icon.png"; }
        }
        public static string AboutTooltip
        {
            // Returns the same file as BlankButton, as do HelpTooltip and TestIconTooltip, so
            // replacing that one image changes all four.
            get { return "blank_button.png"; }
        }
        public static string AboutIconSmall
        {
            get { return "pb_icon_16x16.png"; }
        }

        // help
        public static string HelpIcon
        {
            get { return "help_icon_32x32.png"; }
        }
        public static string HelpTooltip
        {
            get { return "blank_button.png"; }
        }
        public static string HelpIconSmall
        {
            get { return "help_icon_16x16.png"; }
        }

        // test
        public static string TestIconShow
        {
            get { return "test_icon.png"; }
        }
        /// <summary>
        /// Hide state of TestIconShow, marked with a _hide suffix rather than the _no suffix used
        /// by the other hide variants.
        /// </summary>
        public static string TestIconHide
        {
            get { return "test_icon_hide.png"; }
        }
        public static string TestIconTooltip
        {
            get { return "blank_button.png"; }
        }
        public static string TestIconSmall
        {
            get { return "test_icon_16x16.png"; }
        }

        // lineset
        public static string DuplicateLinesetIcon = "pb_duplicate_lineset.png";
        public static string LineSetIcon
        {
            get { return "pb_lineset.png"; }
        }
        /// <summary>
        /// Small partner of DuplicateLinesetIcon, which is declared just above as a field
        /// initialised with its file name rather than as a property.
        /// </summary>
        public static string DuplicateLinesetIconSmall
        {
            get { return "pb_duplicate_lineset_16x16.png"; }
        }
        public static string PinLinesetIcon
        {
            get { return "pb_pin_lineset.png"; }
        }
        public static string PinLinesetIconSmall
        {
            get { return "pb_pin_lineset_16x16.png"; }
        }
        public static string UnpinLinesetIcon
        {
            get { return "pb_unpin_lineset.png"; }
        }
        public static string UnpinLinesetIconSmall
        {
            get { return "pb_unpin_lineset_16x16.png"; }
        }
        public static string NumberLinesetIcon
        {
            get { return "pb_number_lineset.png"; }
        }
        public static string NumberLinesetIconSmall
        {
            get { return "pb_number_lineset_16x16.png"; }
        }
        public static string AutoUpdateLinesetOnIcon
        {
            // The On pair is the one LinesetPanel gives the Enable Lineset Updater button; the Off
            // pair below follows the same 32x32 and 16x16 naming.
            get { return "pb_ls_auto_on_32x32.png"; }
        }
        public static string AutoUpdateLinesetOnIconSmall
        {
            get { return "pb_ls_auto_on_16x16.png"; }
        }
        public static string AutoUpdateLinesetOffIcon
        {
            get { return "pb_ls_auto_off_32x32.png"; }
        }
        public static string AutoUpdateLinesetOffIconSmall
        {
            get { return "pb_ls_auto_off_16x16.png"; }
        }
        public static string SelectReferenceIcon
        {
            // The pb_ls_ pairs here name their sizes explicitly, 32x32 for the large icon and
            // 16x16 for the small one.
            get { return "pb_ls_selectref_32x32.png"; }
        }
        public static string SelectReferenceIconSmall
        {
            get { return "pb_ls_selectref_16x16.png"; }
        }
        public static string UpdateLsScheduleIcon
        {
            get { return "pb_ls_updatesch_32x32.png"; }
        }
        public static string UpdateLsScheduleIconSmall
        {
            get { return "pb_ls_updatesch_16x16.png"; }
        }
        public static string UpdateLsLocationIcon
        {
            get { return "pb_ls_updatels_32x32.png"; }
        }
        public static string UpdateLsLocationIconSmall
        {
            get { return "pb_ls_updatels_16x16.png"; }
        }

        public static string DimensionIconSmall
        {
            // These two names ("Dim.png", "hash.png") differ in case and form from the rest;
            // because the resource lookup is case-sensitive they must stay spelled exactly as the
            // embedded files are.
            get { return "Dim.png"; }
        }
        public static string HashIconSmall
        {
            get { return "hash.png"; }
        }

        // seating tools
        public static string OffsetEdgeIcon
        {
            // Seating tool icons follow one pattern: a bare name for the large icon and a _16x16
            // suffix for the small one.
            get { return "offset_edge.png"; }
        }
        public static string OffsetEdgeIconSmall
        {
            get { return "offset_edge_16x16.png"; }
        }
        public static string ShowSightlineIcon
        {
            get { return "show_sightline.png"; }
        }
        public static string ShowSightlineIconSmall
        {
            get { return "show_sightline_16x16.png"; }
        }
        public static string PlaceCameraIcon
        {
            get { return "place_camera.png"; }
        }
        public static string PlaceCameraIconSmall
        {
            get { return "place_camera_16x16.png"; }
        }
        public static string PlaceReferenceCenterIcon
        {
            get { return "place_reference_center.png"; }
        }
        public static string PlaceReferenceCenterIconSmall
        {
            get { return "place_reference_center_16x16.png"; }
        }
        public static string PlaceReferenceEndIcon
        {
            get { return "place_reference_end.png"; }
        }
        public static string PlaceReferenceEndIconSmall
        {
            get { return "place_reference_end_16x16.png"; }
        }

    }
}

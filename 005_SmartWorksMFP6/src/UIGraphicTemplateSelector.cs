/*
 * Picks the WPF DataTemplate used to draw a graphic, given a string key bound as the item (for
 * example by a ContentControl or ContentPresenter using this selector). Each known key is mapped
 * to the key of a template held in the application-wide resource dictionary. The cast result of
 * that lookup is returned as is. Any other key, or an item that is not a string, falls through to
 * the base DataTemplateSelector. The mapping therefore only works once the application resources
 * holding these templates have been merged or loaded, and it depends on those resource keys
 * matching the strings here exactly.
 */
using System.Windows;
using System.Windows.Controls;

namespace SmartWorks_MFP6
{
    /// <summary>
    /// Holds no state of its own, so one instance can be shared across many bindings; all lookups
    /// go through Application.Current.Resources at the moment a template is selected.
    /// </summary>
    public class UIGraphicTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// The container argument is only forwarded to the base call; templates defined in the
        /// container's own or window-level resources are never searched, only the application
        /// dictionary.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
                // The "as string" cast turns a non-string item into null, and a switch on a null
                // string matches no case label, so such items skip every branch and reach the base
                // call at the end.
                switch (item as string)
                {
                // Each branch does the same two steps: index the application resources by key,
                // then cast with "as". A missing key or a resource that is not a DataTemplate
                // yields null rather than an exception, so a typo in a key shows up as an empty
                // area, not a crash.
                case "FADGI_SCAN":
                    return Application.Current.Resources["FADGI_SCAN_Template"] as DataTemplate;
                case "RIGHT_ARROW":
                        return Application.Current.Resources["RIGHT_ARROW_Template"] as DataTemplate;
                case "EMAIL_SETTINGS":
                        return Application.Current.Resources["EMAIL_SETTINGS_Template"] as DataTemplate;
                case "PRINTER_INFO_CIRCLE":
                        return Application.Current.Resources["PRINTER_INFO_CIRCLE_Template"] as DataTemplate;
                case "PRINTER_OUTLINE":
                        return Application.Current.Resources["PRINTER_OUTLINE_Template"] as DataTemplate;
                // The four printer status keys each map to their own template. A new status needs
                // both a case here and a matching resource, or it falls through to the base call.
                case "PRINTER_STATUS_READY":
                        return Application.Current.Resources["PRINTER_STATUS_READY_Template"] as DataTemplate;
                 case "PRINTER_STATUS_ERROR":
                        return Application.Current.Resources["PRINTER_STATUS_ERROR_Template"] as DataTemplate;
                 case "PRINTER_STATUS_OFFLINE":
                        return Application.Current.Resources["PRINTER_STATUS_OFFLINE_Template"] as DataTemplate;
                 case "PRINTER_STATUS_WARNING":
                        return Application.Current.Resources["PRINTER_STATUS_WARNING_Template"] as DataTemplate;
                 case "PAGES":
                        return Application.Current.Resources["PAGES_Template"] as DataTemplate;
                case "LOGOFF_BIG":
                        return Application.Current.Resources["LOGOFF_BIG_Template"] as DataTemplate;
                // The printer model keys come in pairs, a normal template and, for some models, a
                // NO_PAPER variant. The two variants are separate resources, and the caller must
                // choose which key to supply.
                case "TZ_PRINTER":
                        return Application.Current.Resources["TZ_PRINTER_Template"] as DataTemplate;
                case "TZ_32000_PRINTER":
                        return Application.Current.Resources["TZ_32000_PRINTER_Template"] as DataTemplate;
                // This is one of the branches whose resource key does not follow the
                // "<item>_Template" pattern: "TX_1300_PRINTER" looks up
                // "PRINTER_TX_1300_Template". Renaming either side must keep them in step.
                case "TX_1300_PRINTER":
                        return Application.Current.Resources["PRINTER_TX_1300_Template"] as DataTemplate;
                case "TZ_PRINTER_NO_PAPER":
                        return Application.Current.Resources["TZ_PRINTER_NO_PAPER_Template"] as DataTemplate;
                // The resource key ends in a lowercase "_template". String resource keys are
                // compared exactly, so the capitalisation here has to match the XAML declaration.
                case "TM_PRINTER_2023":
                        return Application.Current.Resources["TM_PRINTER_2023_template"] as DataTemplate;
                case "TM_PRINTER":
                        return Application.Current.Resources["TM_PRINTER_Template"] as DataTemplate;
                case "TM_PRINTER_NO_PAPER":
                        return Application.Current.Resources["TM_PRINTER_NO_PAPER_Template"] as DataTemplate;
                case "PRO_PRINTER":
                        return Application.Current.Resources["PRO_PRINTER_Template"] as DataTemplate;
                // Both GP keys map to resource names with an extra underscore and an upper-case
                // "_TEMPLATE" suffix, for example "GP300_PRINTER" becomes
                // "GP_300_PRINTER_TEMPLATE".
                case "GP300_PRINTER":
                        return Application.Current.Resources["GP_300_PRINTER_TEMPLATE"] as DataTemplate;
                case "GP2000_PRINTER":
                        return Application.Current.Resources["GP_2000_PRINTER_TEMPLATE"] as DataTemplate;
                case "PRO_PRINTER_NO_PAPER":
                        return Application.Current.Resources["PRO_PRINTER_NO_PAPER_Template"] as DataTemplate;
                case "USB_STICK":
                        return Application.Current.Resources["USB_STICK_Template"] as DataTemplate;
                // The GO_BUTTON keys give separate templates for enabled and disabled looks, such
                // as "GO_BUTTON_PRINT" and "GO_BUTTON_PRINT_DISABLED". Switching appearance means
                // changing the bound string, not a control state.
                case "GO_BUTTON_PAUSE":
                        return Application.Current.Resources["GO_BUTTON_PAUSE_Template"] as DataTemplate;
                case "GO_BUTTON_COPY_AND_ARCHIVE":
                        return Application.Current.Resources["GO_BUTTON_COPY_AND_ARCHIVE_Template"] as DataTemplate;
                case "GO_BUTTON_COPY_AND_ARCHIVE_DISABLED":
                        return Application.Current.Resources["GO_BUTTON_COPY_AND_ARCHIVE_DISABLED_Template"] as DataTemplate;
                case "GO_BUTTON_PRINT":
                        return Application.Current.Resources["GO_BUTTON_PRINT_Template"] as DataTemplate;
                case "GO_BUTTON_PRINT_DISABLED":
                        return Application.Current.Resources["GO_BUTTON_PRINT_DISABLED_Template"] as DataTemplate;
                case "GO_BUTTON_SAVE_FILE":
                        return Application.Current.Resources["GO_BUTTON_SAVE_FILE_template"] as DataTemplate;
                case "GO_BUTTON_SAVE_FILE_DISABLED":
                        return Application.Current.Resources["GO_BUTTON_SAVE_FILE_DISABLED_Template"] as DataTemplate;
                case "GO_BUTTON_SCANNING":
                        return Application.Current.Resources["GO_BUTTON_SCANNING_Template"] as DataTemplate;
                case "GO_BUTTON_START_SCANNING":
                        return Application.Current.Resources["GO_BUTTON_START_SCANNING_Template"] as DataTemplate;
                case "GO_BUTTON_START_SCANNING_DISABLED":
                        return Application.Current.Resources["GO_BUTTON_START_SCANNING_DISABLED_Template"] as DataTemplate;
                case "TRASH_CAN":
                        return Application.Current.Resources["TRASH_CAN_Template"] as DataTemplate;
                case "USERS":
                        return Application.Current.Resources["USERS_Template"] as DataTemplate;
                case "ZOOM_ALL":
                        return Application.Current.Resources["ZOOM_ALL_Template"] as DataTemplate;
                case "ZOOM_OUT":
                        return Application.Current.Resources["ZOOM_OUT_Template"] as DataTemplate;
                // The rotate keys map to differently named resources: "ROTATE_RIGHT" looks up
                // "RIGHT_HAND_ROTATE_Template" and "ROTATE_LEFT" looks up
                // "LEFT_HAND_ROTATE_Template".
                case "ROTATE_RIGHT":
                        return Application.Current.Resources["RIGHT_HAND_ROTATE_Template"] as DataTemplate;
                case "ROTATE_LEFT":
                        return Application.Current.Resources["LEFT_HAND_ROTATE_Template"] as DataTemplate;
                // Worked case: an item of "ZOOM_IN" gives
                // Application.Current.Resources["ZOOM_IN_Template"]. If that entry is a
                // DataTemplate it is returned, and if not, the result is null.
                case "ZOOM_IN":
                        return Application.Current.Resources["ZOOM_IN_Template"] as DataTemplate;
                case "COPY_SCAN_BUTTON":
                        return Application.Current.Resources["COPY_SCAN_BUTTON_Template"] as DataTemplate;
                case "PRESETS":
                        return Application.Current.Resources["PRESETS_Template"] as DataTemplate;
                case "FILE_SETTINGS":
                        return Application.Current.Resources["FILE_SETTINGS_Template"] as DataTemplate;
                case "PRINTER_SETTINGS":
                        return Application.Current.Resources["PRINTER_SETTINGS_Template"] as DataTemplate;
                case "SCANNER_SETTINGS":
                        return Application.Current.Resources["SCANNER_SETTINGS_Template"] as DataTemplate;
                case "QUALITY":
                        return Application.Current.Resources["QUALITY_Template"] as DataTemplate;
                case "COPY":
                        return Application.Current.Resources["COPY_Template"] as DataTemplate;
                case "SCAN_TO_PC":
                        return Application.Current.Resources["SCAN_TO_PC_Template"] as DataTemplate;
                case "SCAN_TO_USB":
                        return Application.Current.Resources["SCAN_TO_USB_Template"] as DataTemplate;
                case "COPY_AND_ARCHIVE":
                        return Application.Current.Resources["COPY_AND_ARCHIVE_Template"] as DataTemplate;
                case "PRINT":
                        return Application.Current.Resources["PRINT_Template"] as DataTemplate;
                case "PRINT_NO_PAPER":
                        return Application.Current.Resources["PRINT_NO_PAPER_Template"] as DataTemplate;
                case "EDIT":
                        return Application.Current.Resources["EDIT_Template"] as DataTemplate;
                case "SETTINGS":
                        return Application.Current.Resources["SETTINGS_Template"] as DataTemplate;
                case "FILE_TYPE":
                        return Application.Current.Resources["FILE_TYPE_Template"] as DataTemplate;
                case "PAPER_SIZE":
                        return Application.Current.Resources["PAPER_SIZE_Template"] as DataTemplate;
                case "SCALE":
                        return Application.Current.Resources["SCALE_Template"] as DataTemplate;
                case "HOME":
                        return Application.Current.Resources["HOME_Template"] as DataTemplate;
                case "BACK":
                        return Application.Current.Resources["BACK_Template"] as DataTemplate;
                case "FORWARD":
                        return Application.Current.Resources["FORWARD_Template"] as DataTemplate;
                // The "_SMALL" keys are distinct from their larger counterparts, for example
                // "SETTINGS_SMALL" and "SETTINGS", and each resolves to its own resource.
                case "SETTINGS_SMALL":
                        return Application.Current.Resources["SETTINGS_SMALL_Template"] as DataTemplate;
                case "HELP_SMALL":
                        return Application.Current.Resources["HELP_SMALL_Template"] as DataTemplate;
                case "ABOUT_SMALL":
                        return Application.Current.Resources["ABOUT_SMALL_Template"] as DataTemplate;
                case "SHUT_SMALL":
                        return Application.Current.Resources["SHUT_SMALL_Template"] as DataTemplate;
                case "LOG_OUT_SMALL":
                        return Application.Current.Resources["LOG_OUT_SMALL_Template"] as DataTemplate;
                case "RESET_SMALL":
                        return Application.Current.Resources["RESET_SMALL_Template"] as DataTemplate;
                case "COPIES":
                        return Application.Current.Resources["COPIES_Template"] as DataTemplate;
                // From here on, the resource keys use mixed or lower case
                // ("Program_settings_template", "Units_template", "language_template",
                // "home_functions_template"), and "LANG" maps to a name that is not derived from
                // the item string.
                case "PROGRAM_SETTINGS":
                        return Application.Current.Resources["Program_settings_template"] as DataTemplate;
                case "UNITS":
                        return Application.Current.Resources["Units_template"] as DataTemplate;
                case "LANG":
                        return Application.Current.Resources["language_template"] as DataTemplate;
                case "HOME_FUNCTIONS":
                        return Application.Current.Resources["home_functions_template"] as DataTemplate;

            }


                // Reached for null, non-string items and any string not listed above. The result
                // then comes from the base DataTemplateSelector, not from the application
                // resources.
                return base.SelectTemplate(item, container);
        }
    }
}

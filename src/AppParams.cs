/*
 * Compile-time app settings; the intent and service identifiers are built by prefixing the package
 * name.
 */
namespace Wordpress;

class AppParams
{
    public const string AppName = "هــاي كورة";

    public const string AppDataHost = "content-host.example";

    public const string PackageName = "com.braritor.hikoora";

    public const string ToastAction = PackageName + ".TOAST_ACTION";
    public const string ExtraItem = PackageName + ".EXTRA_ITEM";

    public const string AppWidgetService = PackageName + ".WidgetService";
}

/// <summary>
/// The platform's PluginInterface, as made by PluginInterface.Instance.
/// </summary>
public class PluginInterfaceAndroid : PluginInterface
{
}

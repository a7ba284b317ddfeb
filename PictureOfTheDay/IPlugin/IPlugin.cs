namespace IPlugin
{
    /// <summary>
    /// A site plugin: each public class implementing it in a ".dll" of the plugin folder reads
    /// today's picture of its site when it is created.
    /// </summary>
    public interface IPlugin
    {
        string Name { get; }
        string Titel { get; }
        string Photographer { get; }
        string Category { get; }
        string Image { get; }
        string Description { get; }
    }
}

/*
 * Holds a single type string passed in at construction.
 */
namespace Loader360 {
public class M360LoaderPing
{
    public string Type;

    public M360LoaderPing(string type) => this.Type = type;
}
}

/*
 * Adds nothing to ClsDbSupport; constructing it only runs the base constructor, which sets path.
 */
namespace Solmenix
{
    public class ClsSesion : ClsDbSupport
    {
        public ClsSesion()
        {
        }

    }
}

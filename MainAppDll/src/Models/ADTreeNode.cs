namespace MainAppDll.Models
{
    /// <summary>
    /// A computer or container of the Active Directory tree that a scan can target. Its members
    /// belong to the main application's tree view, which is not part of this library.
    /// </summary>
    public class ADTreeNode
    {
    }
}

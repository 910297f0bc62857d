namespace MainAppDll.Models
{
    /// <summary>
    /// A computer or container of the Active Directory tree that a scan can target.
    /// </summary>
    public class ADTreeNode
    {
        public string Name { get; set; }
    }
}

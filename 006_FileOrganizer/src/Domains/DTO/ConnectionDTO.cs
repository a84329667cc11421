namespace FileOrganizer.Domains.DTO
{
    /// <summary>
    /// A live peer: its machine (user) name and address.
    /// </summary>
    public class ConnectionDTO
    {
        public string UserName { get; set; }
        public string Address { get; set; }
    }
}

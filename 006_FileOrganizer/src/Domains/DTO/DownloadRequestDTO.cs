namespace FileOrganizer.Domains.DTO
{
}

/*
 * Records audit data for an auditable item, or deletes it.
 */
namespace Grassland.Foundation
{
    public interface IGrasslandAuditService
    {
        void Delete(IAuditable auditable);
        void RecordAudit(IAuditable auditable);
    }
}

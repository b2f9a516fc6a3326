/*
 * Flags something as usable by AI and holds its additional operations, with a separate flag for
 * whether it has any.
 */
using System.Collections.Generic;

public interface IUsableByAI
{
    bool IsUsableByAI { get; set; }
    bool HasAdditionalOperations { get; set;}
    List<AdditionalOperation> AdditionalOperations { get; set; }
}

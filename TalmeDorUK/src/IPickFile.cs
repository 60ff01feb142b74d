/*
 * Declares one async method that takes content-type strings and returns an ImportedFile.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TalmeDor.UK
{
    public interface IPickFile
    {
        Task<ImportedFile> SeleccionarDocumento(List<string> contentTypes);
    }
}

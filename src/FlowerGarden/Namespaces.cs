// Namespaces the game names in using directives but takes nothing from: StorageUtils
// (BouquetEmailSender.cs, BouquetRequest.cs, BouquetRequestUtils.cs; saving goes through
// SerializationUtils) and AssemblyCSharp (PlantCareScreenRenderState.cs).
namespace StorageUtils
{
}

namespace AssemblyCSharp
{
}

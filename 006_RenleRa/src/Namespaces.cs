// Namespaces that scripts import and that hold nothing they use.
namespace SampleClassLibrary { }
namespace SYNETOR.Core.Events { }
namespace SYNETOR.Types { }
namespace SYNETOR.Utilities { }
namespace SYNETOR.Unity.DB.MasterRepository { }
namespace SYNETOR.Client { }

// Namespaces the first commit's files import but take nothing from (the types they held are not
// part of these models); declared here so that those using lines compile.
namespace BRANELOR.Cyrarex.Core.Helpers { }
namespace BRANELOR.Cyrarex.Core.DataModels { }
namespace BRANELOR.Cyrarex.Core.DataModels.Extensions { }
namespace BRANELOR.Cyrarex.Core.DataPacket { }
namespace BRANELOR.Cyrarex.Core.DataConversion { }
namespace BRANELOR.Cyrarex.Util.Diagnostics { }
namespace BRANELOR.Cyrarex.Util.Extensions { }
namespace BRANELOR.Cyrarex.Controls.Wizard { }
namespace BRANELORAnalytics.Constants { }

// Namespaces the first commit's files import but take nothing from (the types they held are not
// part of the solver); declared here so that those using lines compile.
namespace BRANELOR.Cyrarex.Commands.VariableBindings { }
namespace BRANELOR.Cyrarex.Common { }
namespace BRANELOR.Cyrarex.Core.DataSet { }
namespace BRANELOR.Cyrarex.Core.Units { }
namespace BRANELOR.Cyrarex.CoreAPI { }
namespace BRANELOR.Cyrarex.Database { }
namespace BRANELOR.Cyrarex.ProfileFile.ProfileGeometry { }
namespace BRANELOR.Cyrarex.RKSolver.Database.BRANELORFileInfo { }
namespace BRANELOR.Cyrarex.StressAssessment.FatigueDataFile { }
namespace BRANELOR.CyrarexRKS.InputFileInfo { }
namespace Database { }
namespace Units { }

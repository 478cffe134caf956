// Stand-in for Emgu.CV's array interfaces (the package is not served here): each array hands itself to
// OpenCvSharp as the InputArray/OutputArray that the OpenCvSharp call takes.
namespace Emgu.CV;

public interface IInputArray
{
    OpenCvSharp.InputArray GetInputArray();
}

public interface IOutputArray : IInputArray
{
    OpenCvSharp.OutputArray GetOutputArray();
}

public interface IInputOutputArray : IOutputArray
{
    OpenCvSharp.InputOutputArray GetInputOutputArray();
}

// The namespace EducationViewCell imports; it holds no type the app uses.
namespace TalmeDor.UK.BusinessLogic.Implementations
{
}

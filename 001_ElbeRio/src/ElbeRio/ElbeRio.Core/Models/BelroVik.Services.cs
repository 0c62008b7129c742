// The namespace that PageOptionItem.cs imports; nothing in it is used.
namespace BelroVik.Services
{
}

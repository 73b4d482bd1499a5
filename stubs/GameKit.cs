// Stand-in for the iOS native plug-in's GameKit namespace, which GameCenterEventListener names;
// nothing in it is called.
namespace SA.IOSNative.GameKit
{
}

// Stand-in for UnityEngine.Ray (Unity 2018/2019): the game only declares fields of it, so it holds just its name.
namespace UnityEngine
{
    public struct Ray
    {
    }
}

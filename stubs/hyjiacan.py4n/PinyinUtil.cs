// Stand-in for the hyjiacan.py4n pinyin package, which no registry serves here: only the members
// that this app calls. Readings come from Debian's golang-github-mozillazg-go-pinyin-dev dictionary.
namespace hyjiacan.py4n
{
    public static class PinyinUtil
    {
        /// <summary>
        /// Whether the character is in the CJK Unified Ideographs block.
        /// </summary>
        public static bool IsHanzi(char ch)
        {
            return ch >= '\u4E00' && ch <= '\u9FFF';
        }
    }
}

// Stand-in for the anti-cheat kit's obscured types: plain holders of the value as it is.
namespace CodeStage.AntiCheat.ObscuredTypes
{
    public struct ObscuredInt
    {
        int value;

        public static implicit operator ObscuredInt(int value) { return new ObscuredInt { value = value }; }
        public static implicit operator int(ObscuredInt obscured) { return obscured.value; }

        public override string ToString()
        {
            return value.ToString();
        }
    }

    public struct ObscuredFloat
    {
        float value;

        public static implicit operator ObscuredFloat(float value) { return new ObscuredFloat { value = value }; }
        public static implicit operator float(ObscuredFloat obscured) { return obscured.value; }
    }
}

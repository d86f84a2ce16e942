namespace ActTransmission
{
    /// <summary>
    /// POSTで送るキーと値の組
    /// </summary>
    public class PostData
    {
        public string key;
        public string value;

        public PostData(string key, int value)
        {
            this.key = key;
            this.value = value.ToString();
        }
    }
}

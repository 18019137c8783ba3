namespace FENLEVIA
{
    public partial class GameMain
    {
        private void BuildPopups()
        {
        }
    }
}

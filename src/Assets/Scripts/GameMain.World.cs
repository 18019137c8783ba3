namespace FENLEVIA
{
    public partial class GameMain
    {
        private void BuildManagers()
        {
        }
        private void BuildWorld()
        {
        }
    }
}

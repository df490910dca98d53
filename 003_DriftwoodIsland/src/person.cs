internal class person
{
}

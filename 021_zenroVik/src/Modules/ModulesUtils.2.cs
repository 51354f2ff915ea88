namespace zenroVik.Modules
{
}

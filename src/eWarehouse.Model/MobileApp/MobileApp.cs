namespace eWarehouse.Model.MobileApp
{
}

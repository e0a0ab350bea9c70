namespace eWarehouse.ERPIntegrator
{
    // The managers create it before they call the ERP integrator web service (through Common.RestClientAPI); it has no members of its own.
    public class ERPIntegratorManager
    {
    }
}

/*
 * Lists functions of the APhy SDK as int enum members numbered from 0 in declaration order, so
 * each member's value depends on its position. Inserting or reordering a member renumbers every
 * member after it. The names fall into groups: SDK init and destroy, i2c adapter calls, acmp
 * register and FIFO calls, va7031 EEPROM calls, native FIFO calls, and app transport calls.
 */
namespace Privito.Communication.APhy;

public enum APhySdkFunction
{
    privito_aphy_init,
    privito_aphy_destroy,
    i2c_get_or_create_adapter,
    i2c_destroy_adapter,
    i2c_adapter_read,
    i2c_adapter_write,
    i2c_adapter_write_read,
    i2c_adapter_write_read_err_is_possible,
    i2c_adapter_read_regs,
    i2c_adapter_write_regs,
    i2c_get_baudrate,
    acmp_get_or_create,
    acmp_get_or_create_auto,
    acmp_destroy,
    acmp_read,
    acmp_write,
    acmp_read_acmd,
    acmp_write_acmd,
    acmp_read_fifo,
    acmp_write_fifo,
    acmp_read_rif_reg,
    acmp_read_rif_registers,
    acmp_write_rif_reg,
    acmp_read_acmd_reg,
    acmp_write_acmd_reg,
    va7031_acmp_create_eeprom,
    va7031_acmp_init_eeprom,
    va7031_acmp_destroy_eeprom,
    va7031_acmp_read_eeprom,
    va7031_acmp_write_eeprom,
    aphy_native_create,
    aphy_native_destroy,
    va70xx_native_fifo_init,
    va70xx_native_fifo_destroy,
    va70xx_native_fifo_exchange,
    run_sw_warm_reset_va70xx,
    app_transport_get_or_create,
    app_transport_send,
    app_transport_receive,
    app_transport_destroy
}

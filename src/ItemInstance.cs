public class ItemInstance
{
    
}

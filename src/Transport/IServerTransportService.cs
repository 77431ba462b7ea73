/*
 * WCF contract the client calls: GetTestedCarts fetches carts past a given import mark, and
 * PushCartsPassed sends a batch of passages along with a gate name.
 */
using Meltevio.PRIDANIA.Model.Client.DTO;
using System.Collections.Generic;
using System.ServiceModel;

namespace Meltevio.PRIDANIA.Transport.Services
{
    [ServiceContract]
    public interface IServerTransportService
    {
        [OperationContract]
        List<CartDTO> GetTestedCarts(int lastImportedCart);

        [OperationContract]
        bool PushCartsPassed(List<CartPassedDTO> cartsPassed, string gateName);
    }
}
